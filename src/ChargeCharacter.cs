/*
 * Lets the player pay coins to supercharge one character, with the charged state kept per key in
 * static dictionaries. OnEnable resets this button's price, checkmark and flag unless the current
 * result is being kept. tapToCharge charges the price through the coin store, and its purchase
 * handler marks the key active, plays effects, shows the checkmark and calls checkAchievement,
 * which fires once "alp", "clock" and "prim" are all active.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChargeCharacter : MonoBehaviour
{
    /// <summary>
    /// Keyed by charKey and "bin"; checkAchievement reads the "alp", "clock" and "prim" entries
    /// directly, so those keys need to have been written by then.
    /// </summary>
    public  static Dictionary<string, bool> chargeActivation         = new Dictionary<string, bool>();
    public  static Dictionary<string, bool> chargeTokens             = new Dictionary<string, bool>();
    /// <summary>
    /// Coin cost of a charge, also shown on every button's label when it is enabled.
    /// </summary>
    public  static int                      superchargePrice         = 5;

    private UIButton                        chargeButton;
    public  string                          charKey;

    private GameObject                      priceTag;
    private GameObject                      priceIcon;
    private GameObject                      checkmark;

    void OnEnable()
    {
        // Returning here leaves price, checkmark and activation flag as the last result left them.
        if (TeamSelectSetup.keepCurrentResult) return;

        // Child lookups run once; later enables reuse the cached objects.
        if(this.priceTag == null)
        {
            this.priceTag   = this.transform.Find("Pricetag").gameObject;
            this.priceIcon  = this.transform.Find("Priceicon").gameObject;
            this.checkmark  = this.transform.Find("Checkmark").gameObject;
        }

        this.priceTag.SetActive(true);
        this.priceIcon.SetActive(true);
        this.checkmark.SetActive(false);

        this.chargeButton = this.GetComponent<UIButton>();
        this.chargeButton.defaultColor = Color.white;

        ChargeCharacter.chargeActivation[this.charKey] = false;
        ChargeCharacter.chargeActivation["bin"] = false;

        this.GetComponentInChildren<UILabel>().text = ChargeCharacter.superchargePrice.ToString();
    }

    public void tapToCharge()
    {
        // A key already charged is skipped, so a second tap spends nothing.
        if (ChargeCharacter.chargeActivation[this.charKey]) return;

        var purchaseHandler = new System.Action(() =>
        {
            this.chargeButton.defaultColor = Color.white;
            ChargeCharacter.chargeActivation[this.charKey] = true;

            if (this.charKey == "alp") AudioSystem.PlayByKey("ccb_char_e_super_PowerActivated");
            if (this.charKey == "clock") AudioSystem.PlayByKey("ccb_char_g_super_PowerActivated");
            if (this.charKey == "prim") AudioSystem.PlayByKey("ccb_char_p_super_PowerActivated");

            this.checkAchievement();

            ParticleSystem particle = this.transform.parent.FindChild("ChargeParticles").GetComponent<ParticleSystem>();
            particle.Play();

            this.priceTag.SetActive(false);
            this.priceIcon.SetActive(false);
            this.checkmark.SetActive(true);

            this.transform.parent.GetComponentInChildren<PortraitRenderer>().SetCurrentRenderState();
        });

        // The handler is passed to RemoveCoins and also called here when it returns true, so an
        // immediate success applies the charge at once.
        if (Statistics.globalStats.RemoveCoins(ChargeCharacter.superchargePrice, true, purchaseHandler)) purchaseHandler();
    }

    void checkAchievement()
    {
        if(ChargeCharacter.chargeActivation["alp"] &&
           ChargeCharacter.chargeActivation["clock"] && 
           ChargeCharacter.chargeActivation["prim"])
        {
            AchievementManager.instance.trackStatic("charged_characters", 3);
        }
    }

}
