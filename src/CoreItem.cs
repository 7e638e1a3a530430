using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store tile filled in by SetCoreItem, either as a talbenia with a colour bar or as a weapon, upgrade
/// or charger offer. tabIndex records which store tab the tile focuses.
/// </summary>
public class CoreItem : MonoBehaviour, ILocalizable
{

    //we'll be setting this on awake via a call to this item's corresponding button.
    //if you mess with this value just know that you'll be changing the focus position
    //of the Store Tab Controller
    public int tabIndex = -1;

    public Texture[] bgTextures;
    public Texture[] typeTextures;
    public Texture[] superWeaponRebusTextures;

    public UITexture bgUITexture;

    public UILabel itemNameLabel;
    public UILabel itemDescLabel;
    public UILabel priceLabel;
    public UILabel taglineLabel;

    public UITexture productImg;
    public UITexture priceItemImg;
    public UITexture typeImg, typeBgImg;

    public UILabel levelIndicator;

    public GameObject disableIfLocked;

    public UITexture pedestal;

    public UITexture superWeaponRebus;

    private PortraitRenderer portrait;
    public UITexture portraitUITexture;

    public UITexture netrinoIcon;
    public UILabel netrinoText;
    public UITexture infoButton;

    public UILabel superWeaponPackLabel;

    public GameObject colorBarRoot;
    public UITexture[] colorBarArray;
    public Texture[] solidColorArray;

    public UILabel exapleLabel;

    public Texture superChargeTex;

    public Talbenia talbeniaRef;
    public void SetStrings() { }

    void Awake()
    {
        // Only the "alp" talbenia, "blockpop", "Upgrades" and "SuperCharge" set tabIndex later. Every
        // other tile keeps -1.
        tabIndex = -1;

        portrait = GetComponentInChildren<PortraitRenderer>();
    }

    /// <summary>
    /// Does nothing until SetCoreItem has stored a talbenia. It only lights segments and never clears
    /// one, so a bar stays lit for variants that were unlocked before.
    /// </summary>
    public void ResetColorBar()
    {
        if (talbeniaRef == null)
            return;

        // Every unlocked talbenia of the same class lights the segment for its loveColor. Duplicate
        // colours just write the same texture again.
        foreach (KeyValuePair<string, Talbenia> item in TalbeniaManager.TalbeniaCollection)
        {
            Talbenia loopingViaTalbenia = item.Value;

            if (loopingViaTalbenia.locked)
                continue;

            if (talbeniaRef.talbeniaClass == loopingViaTalbenia.talbeniaClass)
            {
                int colorIndex = IndexFromColor(loopingViaTalbenia.loveColor);

                // Guards both arrays, so a colour index past either array leaves the bar
                // unchanged.
                if (solidColorArray.Length > colorIndex && colorBarArray.Length > colorIndex)
                    colorBarArray[colorIndex].mainTexture = solidColorArray[colorIndex];
            }
        }
    }

    /// <summary>
    /// Maps a loveColor value to a slot in the colour bar. Any value outside 0 to 6 falls to slot
    /// 0, the same slot as colour 0.
    /// </summary>
    public int IndexFromColor(int color)
    {
        int retInt = 0;
        switch (color)
        {
            case 0:
                retInt = 0; //blue
                break;
            case 1:
                retInt = 3; //magenta
                break;
            case 2:
                retInt = 4; //pale pink
                break;
            case 3:
                retInt = 6; //orange
                break;
            case 4:
                retInt = 2; //light blue
                break;
            case 5:
                retInt = 5; //tan
                break;
            case 6:
                retInt = 1; //green
                break;
            default:
                break;
        }

        return retInt;
    }

    /// <summary>
    /// Returns before touching anything while the pack prices are not loaded, because the isPro
    /// branch indexes into them. When isPro is true, talbenia must be non-null, since that branch reads
    /// talbenia.talbeniaClass even though the talbenia branch is skipped.
    /// </summary>
    public void SetCoreItem(string itemName, Color tintColor, bool locked, Talbenia talbenia, bool isTalbenia = false, bool isGun = false, bool isPro = false)
    {
        if (UpgradesManager.netrinoPackPrices == null)
            return;

        //set tex's up
        itemNameLabel.text = LocalizationManager.GetFromKey(itemName);
        // A new LocalizedUILabel is added on every call, so calling this again on the same tile
        // stacks another component.
        LocalizedUILabel itemLabelLocalize = itemNameLabel.gameObject.AddComponent<LocalizedUILabel>();
        itemLabelLocalize.localizationKey = itemName;
        itemLabelLocalize.LocalizeLabel(itemName);
        itemNameLabel.color = new Color32(2, 59, 59, 255);

        if (talbenia != null && !isPro)
        {
            talbeniaRef = talbenia;

            // Uppercases whatever text the localization lookup produced, for talbenia tiles only.
            itemNameLabel.text = itemNameLabel.text.ToUpper();
            colorBarRoot.SetActive(true);

            // Same lighting pass as ResetColorBar, run here because talbeniaRef has just been set.
            foreach (KeyValuePair<string, Talbenia> item in TalbeniaManager.TalbeniaCollection)
            {
                Talbenia loopingViaTalbenia = item.Value;

                if (loopingViaTalbenia.locked)
                    continue;

                if (talbenia.talbeniaClass == loopingViaTalbenia.talbeniaClass)
                {
                    int colorIndex = IndexFromColor(loopingViaTalbenia.loveColor);

                    if (solidColorArray.Length > colorIndex && colorBarArray.Length > colorIndex)
                        colorBarArray[colorIndex].mainTexture = solidColorArray[colorIndex];
                }
            }

            portraitUITexture.width = 512;
            portraitUITexture.height = 512;

            superWeaponRebus.gameObject.SetActive(false);
            netrinoIcon.gameObject.SetActive(false);
            netrinoText.gameObject.SetActive(false);
            superWeaponPackLabel.gameObject.SetActive(false);
            exapleLabel.gameObject.SetActive(false);

            // Talbenia portraits use unit scale, are raised to y 36 and are drawn at 512x512. The
            // non-talbenia path resets position instead.
            portrait.transform.localScale = Vector3.one;
            Vector3 pos = portrait.transform.localPosition;
            pos.y = 36;
            portrait.transform.localPosition = pos;

            switch (talbenia.talbeniaClass)
            {
                case "alp":
                    if (typeTextures.Length > 0 && typeTextures[0] != null)
                        typeImg.mainTexture = typeTextures[0];

                    tabIndex = 0;
                    portrait.AssignToTalbenia(talbenia, true);
                    break;

                case "prim":
                    if (typeTextures.Length > 1 && typeTextures[1] != null)
                        typeImg.mainTexture = typeTextures[1];

                    portrait.AssignToTalbenia(talbenia, true);
                    break;

                case "clock":
                    if (typeTextures.Length > 2 && typeTextures[2] != null)
                        typeImg.mainTexture = typeTextures[2];

                    portrait.AssignToTalbenia(talbenia, true);
                    break;

                default:
                    break;
            }
        }
        else
        {
            colorBarRoot.gameObject.SetActive(false);
            // Zeroing here means the weapon case below changes only y, so its portrait sits at (0,
            // 8, 0).
            portrait.transform.localPosition = Vector3.zero;

            pedestal.gameObject.SetActive(false);
            switch (itemName)
            {
                case "chromabomb":
                case "wildcard":
                case "blockpop":

                    if (bgTextures.Length > 0 && bgTextures[0] != null)
                        bgUITexture.mainTexture = bgTextures[0];

                    Vector3 posit = portrait.transform.localPosition;
                    posit.y = 8;
                    portrait.transform.localPosition = posit;

                    portraitUITexture.width = 250;
                    portraitUITexture.height = 250;

                    if (typeTextures.Length > 3 && typeTextures[3] != null)
                        typeImg.mainTexture = typeTextures[3];

                    netrinoIcon.gameObject.SetActive(false);
                    netrinoText.gameObject.SetActive(false);
                    superWeaponPackLabel.gameObject.SetActive(false);

                    itemNameLabel.fontSize = 40;
                    itemNameLabel.width = 163;
                    break;

                case "Upgrades":
                    tabIndex = 3;

                    if (bgTextures.Length > 4 && bgTextures[4] != null)
                        bgUITexture.mainTexture = bgTextures[4];

                    if (typeTextures.Length > 4 && typeTextures[4] != null)
                        typeImg.mainTexture = typeTextures[4];

                    superWeaponRebus.gameObject.SetActive(false);
                    netrinoIcon.gameObject.SetActive(false);
                    superWeaponPackLabel.gameObject.SetActive(false);

                    infoButton.gameObject.SetActive(false);
                    exapleLabel.gameObject.SetActive(false);

                    // The leading spaces push the text right inside the 540-wide clamped label,
                    // and they replace the localized name set above.
                    itemNameLabel.text = "           SUPER CHARGER\n           RESEARCH";
                    itemNameLabel.fontSize = 28;
                    itemNameLabel.overflowMethod = UILabel.Overflow.ClampContent;
                    itemNameLabel.width = 540;
                    itemNameLabel.color = new Color32(255, 255, 255, 255);

                    netrinoText.text = "OPEN RESEARCH";
                    LocalizedUILabel netrinoLabelLocalize = netrinoText.gameObject.AddComponent<LocalizedUILabel>();
                    netrinoLabelLocalize.localizationKey = "OPEN_RESEARCH";
                    netrinoLabelLocalize.LocalizeLabel("OPEN_RESEARCH");

                    typeImg.width = 65;
                    typeImg.height = 80;
                    netrinoText.overflowMethod = UILabel.Overflow.ClampContent;
                    netrinoText.fontSize = 35;
                    netrinoText.width = 540;
                    break;
                case "SuperCharge":
                    tabIndex = 4;

                    if (bgTextures.Length > 6 && bgTextures[6] != null)
                        bgUITexture.mainTexture = bgTextures[6];

                    // Scale is multiplied rather than assigned, so each call compounds it: two
                    // calls give 1.21 times the starting scale.
                    bgUITexture.transform.localScale *= 1.1f;

                    portraitUITexture.mainTexture = superChargeTex;
                    portraitUITexture.enabled = true;
                    portraitUITexture.width = 270;
                    portraitUITexture.height = 270;

                    typeBgImg.gameObject.SetActive(false);
                    typeImg.gameObject.SetActive(false);
                    
                    superWeaponRebus.gameObject.SetActive(false);
                    netrinoIcon.gameObject.SetActive(false);
                    superWeaponPackLabel.gameObject.SetActive(false);
                    exapleLabel.gameObject.SetActive(false);

                    itemNameLabel.text = ("SUPER CHARGER");
                    itemNameLabel.fontSize = 28;
                    itemNameLabel.overflowMethod = UILabel.Overflow.ClampContent;

                    Vector3 labelPos = itemNameLabel.transform.localPosition;
                    labelPos.x = -22;
                    itemNameLabel.transform.localPosition = labelPos;

                    itemNameLabel.color = new Color32(255, 255, 255, 255);

                    netrinoText.text = "POWER SUITS";
                    // This overwrites the literal on the previous line, so the localized value is
                    // what shows.
                    netrinoText.text = LocalizationManager.GetFromKey("POWER_SUITS");

                    typeImg.width = 65;
                    typeImg.height = 80;
                    netrinoText.overflowMethod = UILabel.Overflow.ClampContent;
                    netrinoText.fontSize = 35;
                    netrinoText.width = 540;

                    break;
                case "Alpha Hammer":
                case "Atomic Charge":
                case "Time Bomb":
                    if (bgTextures.Length > 5 && bgTextures[5] != null)
                        bgUITexture.mainTexture = bgTextures[5];

                    superWeaponRebus.gameObject.SetActive(false);
                    exapleLabel.gameObject.SetActive(false);
                    break;

                default:
                    break;
            }

            //we're in the store
            if (isPro)
            {
                switch (talbenia.talbeniaClass)
                {
                    case "alp":
                        if (typeTextures.Length > 0 && typeTextures[0] != null)
                            typeImg.mainTexture = typeTextures[0];
                        break;

                    case "prim":
                        if (typeTextures.Length > 1 && typeTextures[1] != null)
                            typeImg.mainTexture = typeTextures[1];
                        break;

                    case "clock":
                        if (typeTextures.Length > 2 && typeTextures[2] != null)
                            typeImg.mainTexture = typeTextures[2];
                        break;

                    default:
                        break;
                }

                if (bgTextures.Length > 5 && bgTextures[5] != null)
                    bgUITexture.mainTexture = bgTextures[5];

                superWeaponRebus.gameObject.SetActive(false);
                exapleLabel.gameObject.SetActive(false);

                itemNameLabel.width = 163;

                //for super weapon packs (Chroma, Bomber, Wild) we need to set the price accordingly
                //this gets a lot more complicated, because all 3 weapons need to have the same pricing
                //set... so hax
                netrinoText.text = UpgradesManager.netrinoPackPrices[PowerWeapCharacter.weaponForCharacter(talbenia.talbeniaClass)].ToString();
            }

            // Runs last in this branch, so these fixed names replace the localized or uppercased
            // name set earlier, whether or not isPro is set.
            switch (itemName)
            {
                case "blockpop":
                    tabIndex = 1;

                    if (superWeaponRebusTextures.Length > 0 && superWeaponRebusTextures[0] != null)
                        superWeaponRebus.mainTexture = superWeaponRebusTextures[0];

                    itemNameLabel.text = "Bomber";
                    break;

                case "wildcard":
                    if (superWeaponRebusTextures.Length > 1 && superWeaponRebusTextures[1] != null)
                        superWeaponRebus.mainTexture = superWeaponRebusTextures[1];

                    itemNameLabel.text = "Wild Gun";
                    break;

                case "chromabomb":
                    if (superWeaponRebusTextures.Length > 2 && superWeaponRebusTextures[2] != null)
                        superWeaponRebus.mainTexture = superWeaponRebusTextures[2];

                    itemNameLabel.text = "Chroma";
                    break;

                default:
                    break;
            }
        }

        // The object is active exactly when the item is unlocked. SetActive is called only when
        // its own active flag differs, whatever the state of its parents.
        if (disableIfLocked.activeSelf != !locked)
            disableIfLocked.SetActive(!locked);

        // Always cleared, so no level text survives from an earlier setup of this tile.
        levelIndicator.text = string.Empty;
    }

}
