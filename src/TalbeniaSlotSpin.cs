/*
 * While spinning, a reel advances position by velocity, wraps it at choices, and renders the key
 * under int(position). Once slowing is set, drag and resistance bring velocity down until it
 * reaches zero or the player touches or clicks. When the reel stops, the fate character may
 * replace the result, TeamSelectSetup.Instance.SpinComplete is called, and the landed key leaves
 * talbeniaKeys, so later respins draw only from what is left. The bin reel never spins itself;
 * TalbeniaSlotMachine fills it through placeCharacter. The respin button is hidden while spinning,
 * and its colour and price label follow the number of keys left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// One reel. position moves through the indices of talbeniaKeys, and each character that is landed on
/// is removed so it cannot come up again.
/// </summary>
public class TalbeniaSlotSpin : MonoBehaviour {

    public float velocity;
    public float drag = 0.75f;
    public float resistance = 1f;
    public int choices = 15;
    public int startChoices = 15;
    float position;
    public bool spinning;
    public bool slowing;
    [HideInInspector]
    public List<string> talbeniaKeys = new List<string>();
    int highlighted;

    public string talbeniaClass;

    TalbeniaSlotMachine slotMachine;

    public float fateForce = 40f;
    [HideInInspector]
    public Talbenia fateCharacter;

    ParticleSystem part;

    [HideInInspector]
    public string shownCharName;

    
    PortraitRenderer charRenderer;
    [HideInInspector]
    public UIScrollView scrollView;
    UIGrid uiGrid;

    public GameObject slotItemPrefab;

    public ParticleSystem chargeSystem;


    UIButton respinButton;
    UILabel respinLabel;
	// Use this for initialization
    
    void Awake()
    {
        charRenderer = GetComponentInChildren<PortraitRenderer>();
        slotMachine = transform.parent.GetComponent<TalbeniaSlotMachine>();

        // The object is made active for the child lookups and then returned to its previous state.
        bool wasActive = gameObject.activeInHierarchy;
        gameObject.SetActive(true);
        if (transform.FindChild("SpinButton"))
        {
            chargeSystem = transform.FindChild("ChargeParticles").GetComponent<ParticleSystem>();
            respinButton = transform.FindChild("SpinButton").GetComponent<UIButton>();
            respinLabel = transform.FindChild("SpinButton").GetComponentInChildren<UILabel>();
            respinLabel.text = TeamSelectSetup.respinPrice.ToString();

        }
        gameObject.SetActive(wasActive);
            
    }

    /// <summary>
    /// Resyncs choices to the number of keys left and greys the respin button once none remain.
    /// </summary>
    void disableButtonCheck()
    {
        if (respinButton == null)
            return;
        choices = talbeniaKeys.Count;
        UpdateButtonLabel();
        if (choices >= 1)
        {
            respinButton.defaultColor = Color.white;
        }
        else
        {
            respinButton.defaultColor =Color.grey;
        }
    }

    void OnEnable()
    {
        // With keepCurrentResult set, re-enabling keeps the current wheel and shown character
        // instead of reloading and flushing.
        if (TeamSelectSetup.keepCurrentResult)
            return;
        if (transform.FindChild("stormspheremedium"))
            part = transform.FindChild("stormspheremedium").GetComponent<ParticleSystem>();
        loadCharacterWheel();
        flushSlot();
        disableButtonCheck();
        UpdateButtonLabel();
    }
    
    void UpdateButtonLabel()
    {
        if (TeamSelectSetup.Instance != null && respinLabel != null)
            respinLabel.text = TeamSelectSetup.Instance.GetRespinPriceForTalbeniaSlot(this).ToString();
    }

    /// <summary>
    /// Fills talbeniaKeys with the unlocked and not-disabled characters of this reel's class, and picks
    /// the fate character from among them.
    /// </summary>
    public void loadCharacterWheel()
    {
        if (TalbeniaManager.TalbeniaCollection == null)
            return;
        if (slotMachine == null)
            return;
        // Shows the locked texture pack for this reel's class before any character is chosen;
        // other class values leave the portrait as it is.
        switch (talbeniaClass)
        {
            case "alp":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[0].locked);
                break;
            case "prim":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[2].locked);
                break;
            case "clock":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[3].locked);
                break;
            case "bin":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[4].locked);
                break;
        }


        talbeniaKeys.Clear();
        foreach (KeyValuePair<string,Talbenia> pair in TalbeniaManager.TalbeniaCollection)
        {
            if (TalbeniaHandler.mainHandler.disabledQoobs != null && TalbeniaHandler.mainHandler.disabledQoobs.Contains(pair.Value))
                continue;
            if (pair.Value.locked == true)
                continue;
            if (pair.Value.talbeniaClass == talbeniaClass)
            {
                talbeniaKeys.Add(pair.Value.CharacterKey);
                // fateCharacter is overwritten only on a match, so an earlier one stays when no
                // listed character is in this class; with several matches, the last one enumerated
                // wins.
                if (slotMachine.fateCharacters != null && slotMachine.fateCharacters.Contains(pair.Value))
                    fateCharacter = pair.Value;
            }
        }

        // Both counters reset to the wheel size; choices then drops as keys are removed, while
        // startChoices keeps the full count.
        choices = talbeniaKeys.Count;
        startChoices = choices;

        disableButtonCheck();
    }
    

	// Update is called once per frame
    void Update()
    {
        if(respinButton!=null)
            respinButton.gameObject.SetActive(!spinning);
        
        if (talbeniaClass == "bin")
            return;

        if (spinning)
        {
            if(part!=null)
                part.Play();

            // With one key left, the reel lands on it at once, removes it and recomputes the bot
            // without animating.
            if (talbeniaKeys.Count == 1)
            {
                shownCharName = talbeniaKeys[0];
                charRenderer.AssignToTalbenia(TalbeniaManager.TalbeniaCollection[shownCharName],true);
                spinning = false;
                talbeniaKeys.Remove(shownCharName);
                TalbeniaSlotMachine.instance.calculatePower();
                disableButtonCheck();
                if(part!=null)
                    part.Stop();
                return;
            }


            if(slowing)
            {
                // Example with velocity 50, drag 0.75, resistance 1 and a 0.02 s frame:
                // 50*0.75*0.02*2 + 1*0.02*2 = 1.54, leaving a velocity of 48.46.
                velocity -= ((velocity * drag) * Time.deltaTime * 2) + ((resistance*Time.deltaTime) * 2);
            }
            position += velocity * Time.deltaTime;
            // With 15 choices, a position of 15.3 wraps to 0.3, which highlights key 0.
            if (position >= choices)
                position -= choices;
            
            if (highlighted != (int)position)
            {
                highlighted = (int)position;
                AudioSystem.PlayByKey("ccb_ingame_RotateCube_Tick");
                // Guards against choices getting ahead of talbeniaKeys after removals.
                if (highlighted < talbeniaKeys.Count)
                {
                    shownCharName = talbeniaKeys[highlighted];
                }
            }
            // Any held touch or mouse button stops the reel immediately, even before slowing has
            // started.
            if (velocity <= 0 || Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                AudioSystem.PlayByKey("ccb_ingame_RotateCube_End");
                spinning = false;

                // With a fateForce of 40, the fate character replaces the result when the roll is
                // at most 0.4, about 40 percent of stops.
                float rnd = UnityEngine.Random.value;
                // The fate character can replace the landed one only while the reel still holds it.
                if (fateCharacter != null && rnd <= (fateForce/100) && talbeniaKeys.Contains(fateCharacter.CharacterKey))
                {
                    shownCharName = fateCharacter.CharacterKey;
                }

                if(part!=null)
                    part.Stop();
                TeamSelectSetup.Instance.SpinComplete();
                talbeniaKeys.Remove(shownCharName);
                disableButtonCheck();
            }

            // Renders the current key on every spinning frame, including the frame the reel stops.
            if (!string.IsNullOrEmpty(shownCharName))
            {
                placeCharacter(shownCharName);
            }
        }
    }

    public void placeCharacter(string charName)
    {
        if (!TalbeniaManager.TalbeniaCollection.ContainsKey(charName))
        {
            Debug.Log("Could not find the character " + charName);
            return;
        }
        // Placing a character also clears its locked flag in the shared collection.
        TalbeniaManager.TalbeniaCollection[charName].locked = false;
        if (charRenderer == null)
        {
            Debug.Log("I have no character renderer");
            return;
        }
        charRenderer.AssignToTalbenia(TalbeniaManager.TalbeniaCollection[charName],true);
        // Bin characters are switched to their deployed render state from their art container.
        if (TalbeniaManager.TalbeniaCollection[charName].talbeniaClass == "bin")
        {
            TalbeniaManager.TalbeniaCollection[charName].renderstateName = "deployed";
            TalbeniaManager.TalbeniaCollection[charName].currentRenderState = TalbeniaManager.TalbeniaCollection[charName].artContainer.deployed;
        }
    }

    /// <summary>
    /// Reverts the portrait to the locked texture pack for this reel's class; class values outside
    /// the four listed leave it unchanged.
    /// </summary>
    public void flushSlot()
    {
        if (charRenderer == null)
            return;
        switch (talbeniaClass)
        {
            case "alp":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[0].locked);
                break;
            case "prim":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[2].locked);
                break;
            case "clock":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[3].locked);
                break;
            case "bin":
                charRenderer.RenderTexturePack(TalbeniaManager.sharedTalbeniaManager.talbeniaTextures[4].locked);
                break;
        }
    }

}
