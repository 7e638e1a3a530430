/*
 * Tracks one hired character's power meter and ability, from charging through activation and back
 * to idle. gainCharge adds charge only from pops of the character's own color; robotic characters
 * instead fill over time in PassiveUpdate. Each frame, PassiveUpdate moves the displayed value
 * prog toward charge/chargeCap, and updateCircle draws prog onto powerCircle and starts the
 * charged presentation once prog reaches 360. pokeToActivate spends a full meter and starts the
 * ability, which then lasts either for a timed countdown (activationTimeLeft against
 * abilityDurationTotal) or for a count of uses (powerUsesLeft) that spendCharge consumes;
 * powerActivationOver then clears the meter and art and undoes the ability's modes. Discharge
 * gives cutscenes a separate draining path that PassiveUpdate runs instead of normal play.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Talbenia
{
    public string CharacterKey;
    /// <summary>
    /// Color index this character charges from and scores on; gainCharge ignores every other color.
    /// The default -10 matches no case in colorAsGamecolor or hueShift, so it falls back to white
    /// and a zero shift.
    /// </summary>
    public int loveColor = -10;
    public string Name;
    public eGameEvent triggerEvent;
    public GameObject talbeniaCoreButton;
    public ChargeReadyNotifier chargeReadyArrow;
    public GameObject talbeniaSelector;
    public GameObject talbeniaPodium;
    public GameObject talbeniaPortrait;
    public int hireSlotIndex = -1; //Index-position of this Talbenia in the mini-profile panel.
    public ParticleSystem podiumSparkles;
    public UITexture powerCircle;
	/// <summary>
	/// Seconds the meter must stay full before ShowNotificationArrow enables the ready arrow.
	/// </summary>
	float chargeReadyNotifierDelay = 5f;
	/// <summary>
	/// Minimum gap in seconds between particle bursts from PlayActiveEffect while a power runs.
	/// </summary>
	float activeEffectDelay = 0.5f;

    public bool isRobotic;
    public bool powerActive;
    public bool locked;
    public bool upgradable;
    /// <summary>
    /// Short code spliced into audio keys as "ccb_char_" + voicehandle + suffix. speakSound or
    /// PassiveUpdate fills it from talbeniaClass on first use, and it stays null for classes
    /// outside their switch.
    /// </summary>
    private string voicehandle;

    public int deployScore;
    public int regularResearchCoinCost;
    public int rushResearchGemCost;
    public string rushResearchCurrency; //"Energy" or "Gems"
	
	public int pointsPerSparecharge;

    public Collider clickArea;

    public string talbeniaClass;
    public string abilityKey;
    public float abilityDuration;
    public float abilityStrength; // number to be used in ability calculations
    /// <summary>
    /// Seconds left on a timed power or a cutscene discharge; PassiveUpdate divides it by
    /// abilityDurationTotal to drain prog from 360 toward 0.
    /// </summary>
    public float activationTimeLeft;
    /// <summary>
    /// When true, the active power is measured in powerUsesLeft and ends through spendCharge; when
    /// false, it ends once activationTimeLeft reaches zero in PassiveUpdate.
    /// </summary>
    public bool usesCharges;
    /// <summary>
    /// Full length of the current drain, used as the denominator when turning activationTimeLeft
    /// into meter degrees.
    /// </summary>
    public float abilityDurationTotal;
    public float chargePerBlock;
    /// <summary>
    /// gainCharge recomputes this from chargeCap_base every time, scaled by the "charge" core
    /// upgrade when this class's charge activation is on; the robotic path in PassiveUpdate resets
    /// it to the base.
    /// </summary>
    public float chargeCap;
    public float chargeCap_base;
    public int teamOrder;
    public int evolutionSeconds;
    public Portal portal;
    /// <summary>
    /// Remaining uses of a count-based power; spendCharge takes one per use, and the power stays
    /// active while it is above zero.
    /// </summary>
    private int powerUsesLeft;

    /// <summary>
    /// Raw charge, clamped to chargeCap by gainCharge. The meter does not show it directly:
    /// PassiveUpdate animates prog toward it.
    /// </summary>
    public float charge;
    public string FBgraphObject;

    public float prog; //progress is how full the meter is, but also used when the meter is draining after use
    /// <summary>
    /// Set by Discharge to the meter's fill as a percentage; for example, prog 180 gives 50.
    /// </summary>
    public float bonusChargeLeft;

    public bool startAngleInsteadOfEndAngle;
    public bool bothAngles;

	/// <summary>
	/// Time.time when the meter last became full; ShowNotificationArrow measures its wait from
	/// here.
	/// </summary>
	public float chargeReadyTime;
	/// <summary>
	/// Set by powerActivate and cleared by powerActivationOver, so one activation counts toward the
	/// level's second goal at most once.
	/// </summary>
	private bool activationPointCharge;
	private float lastActiveEffectTime;

    public AbilityPulsating pulseComponent;
    TalbeniaRendererState portraitRenderState;
    public delegate void PortraitNotification();
    /// <summary>
    /// Called by the currentRenderState setter after every assignment so listeners can refresh the
    /// portrait.
    /// </summary>
    public PortraitNotification ChangeState;
    public TalbeniaStatesContainer artContainer;
    /// <summary>
    /// Kept in step with currentRenderState: the code here always sets "idle", "deployed" or
    /// "charged" together with the matching artContainer state.
    /// </summary>
    public string renderstateName = "idle";
    public TalbeniaRendererState currentRenderState
    {
        get { return portraitRenderState; }
        set
        {
            portraitRenderState = value;
            if (ChangeState != null)
            {
                ChangeState();
            }
        }
    }

    void Start()
    {
        charge = 0;
    }

    /// <summary>
    /// Clears charge, meter and power first, so the spendCharge call takes its inactive branch and
    /// only zeroes powerUsesLeft; powerActivationOver then resets art, audio and ability modes.
    /// </summary>
    public void endOfGame()
    {
        charge = 0;
        prog = 0;
        powerActive = false;
        spendCharge();
        powerActivationOver();
    }
    //Start animation for deployment
    public void powerActivate()
    {
        // The meter starts full and drains from here as the power's time or uses run down.
        prog = 360;
		// Marks this activation so powerActivationOver can credit the level's second goal once.
		activationPointCharge = true;
        if (portal != null)
            portal.StartCoroutine(InstatiateCircles(3, 0.01f));
        // Setting currentRenderState fires ChangeState, so listeners switch the portrait to its
        // deployed art.
        TalbeniaManager.TalbeniaCollection[CharacterKey].renderstateName = "deployed";
        TalbeniaManager.TalbeniaCollection[CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[CharacterKey].artContainer.deployed;
        switch (abilityKey)
        {
            case "clockfreeze":
                KaiBonusModeHandler.SetKaiBonusMode(true);
                break;
			case "instantcharge":
                NyaBonusModeHandler.SetBonusMode(true);
                break;	
            default:
                break;
        }

        // In turn-based levels, clockfreeze adds turns instead of time: with turnsLeft 10 and
        // abilityDuration 2.5, turnOffKaiBonusModeIndex becomes 10 and turnsLeft becomes 13, plus
        // the class's weapon power when its activation flag is set.
        if (GameModeManager.node.levelLimit == LevelLimits.Turnbased)
        {
            switch (abilityKey)
            {
                case "clockfreeze":
                    GameModeManager.turnOffKaiBonusModeIndex = GameModeManager.turnsLeft;
                    GameModeManager.turnsLeft += Mathf.CeilToInt(this.abilityDuration);
                    if (PowerWeapCharacter.chargeActivation[talbeniaClass])
                    {
                        GameModeManager.turnsLeft += PowerWeapCharacter.proWeaponPower(talbeniaClass);
                    }
                break;
            }
        }
    }
    /// <summary>
    /// The label is picked from the floored value, but the fallback text uses the ceiling: 2.7
    /// gives "Double", 1.5 floors to 1 and gives "x2", and 3.2 gives "x4".
    /// </summary>
    public static string formulateMultiplier(float multiplier)
    {
        switch (Mathf.FloorToInt(multiplier))
        {
            case 2:
                return "Double";           
            default:
                return "x" + Mathf.CeilToInt(multiplier);
        }
    }
    //plays a soundclip from the speaking character
    public void speakSound(string speachkey)
    {
        // The voice code is worked out once from talbeniaClass and cached for later calls.
        if (voicehandle == null)
        {
            switch (talbeniaClass) //translation key to Portrait voice clip
            {
                case "alp": voicehandle = "e"; break;
                case "prim": voicehandle = "p"; break;
                case "clock": voicehandle = "g"; break;
                case "bin": voicehandle = "b"; break;
            }
        }
        // Any key other than the three listed plays the greeting. Activation also stops the
        // meter-full loop that updateCircle started.
        switch (speachkey)
        {
            case "charge":
            AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_Charge");
            break;
            case "activate":
            AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_PowerActivated");
            AudioSystem.StopByKey("ccb_char_" + voicehandle + "_MeterFilledLoop");
            break;
            case "powerdown":
            AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_PowerDown");
            break;
            default:
            AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_Greeting");
            break;
        }
        
    }

    /// <summary>
    /// Handles a tap on the portrait. It does nothing without a cap or while a power runs, and only
    /// refreshes the meter while charge is below the cap. Otherwise it awards the deploy score,
    /// runs class- and ability-specific effects, starts the power and works out how long it lasts.
    /// </summary>
    public void pokeToActivate()
    {
        // The ready arrow is hidden on every tap, including taps that return early.
        chargeReadyArrow.uit.enabled = false;
        if (chargeCap == 0)
            return;

        if (powerActive)
        {
            return;
        }

        if (charge < chargeCap)
        {
            updateCircle();
            return;
        }
        
        //Power actication

        int scoreAward = deployScore;
        // With this class's charge activation on, the award is scaled and floored: deployScore 100
        // with a multiplier of 1.25 gives 125.
        if (ChargeCharacter.chargeActivation[talbeniaClass])
        {
            scoreAward = Mathf.FloorToInt(deployScore * CoreUpgrades.percentageMultiplier("deploybonus"));
        }

        AchievementManager.instance.trackProgress("use_" + this.talbeniaClass, 1);

        ScoreFlash.Instance.PushScreen(Input.mousePosition, scoreAward);
        Logic.mainLogic.AddScore(0, loveColor, scoreAward);
        this.speakSound("activate");

        GUIStyle style = new GUIStyle();
        style.fontSize = 80;
        style.font = NGUIManager.instance.transform.GetComponentInChildren<ScoreFlash>().font;

        // Class-specific visuals: "alp" runs the storm on the particle manager, "prim" draws
        // charge lines between the hired portraits.
        switch (talbeniaClass)
        {
            case "alp":
                if (ParticleEffectManager._instance != null)
                {
                    ParticleEffectManager._instance.StartCoroutine(this.PlayStormEffect());
                }
                break;
            case "prim":
                this.ChargeNearbyQoobsEffect();
                break;
            default:
                break;
        }

        switch (this.abilityKey)
        {
            // Turns on the background's matrix mode and gives every current cube coins;
            // powerActivationOver turns the mode off and clears cellBonus.
            case "scoremulti":
                LevelBackground.Instance.EnableMatrixMode(true);
                foreach (Cube c in CubeManager.currentCubes)
                    c.addCoins();
                break;
            // These four count-based abilities set usesCharges with floor(abilityStrength) uses,
            // and each spendCharge call consumes one.
            case "wildcard":
                usesCharges = true;
                powerUsesLeft = Mathf.FloorToInt(abilityStrength);
                powerActive = true;
                break;
            case "blockpop":
                usesCharges = true;
                powerActive = true;
                powerUsesLeft = Mathf.FloorToInt(abilityStrength);
                break;
            case "megagun":
                usesCharges = true;
                powerActive = true;
                powerUsesLeft = Mathf.FloorToInt(abilityStrength);
                break;
            case "chromabomb":
                usesCharges = true;
                powerActive = true;
                powerUsesLeft = Mathf.FloorToInt(abilityStrength);
                break;
            case "sliceblock":
                // Stops rotation while the cutter runs; spendCharge clears haltForAbility once the
                // power's uses are gone.
                Rotator.mainRotator.haltForAbility = true;
                Logic.mainLogic.ability_lasercutter = 9;
                Logic.mainLogic.ability_lasercutter_talbenia = this;
                powerActive = true;
                break;
            case "placemultipliers":
                Cube[,] cubesGrid1 = CubeManager.GetCubegrid(Rotator.mainRotator.StickySide, false);
                for (int i = 0; i < cubesGrid1.GetLength(0); i++ )
                {
                    for (int x = 0; x < cubesGrid1.GetLength(1); x++)
                    {
                        Cube c = cubesGrid1[i, x];
                    }
                 }
                break;
            // Gives coins to every cube in the grid of the rotator's sticky side.
            case "placecoins":
                Cube[,] cubesGrid0 = CubeManager.GetCubegrid(Rotator.mainRotator.StickySide, false);
                for (int i = 0; i < cubesGrid0.GetLength(0); i++ )
                {
                    for (int x = 0; x < cubesGrid0.GetLength(1); x++)
                    {
                        Cube c = cubesGrid0[i, x];
                        c.addCoins();
                    }
                }
                break;

            case "instantcharge":
                // Duration is 10 seconds with this class's charge activation and 5 without, and
                // the power is timed rather than counted.
                this.abilityDuration = this.activationTimeLeft = ChargeCharacter.chargeActivation[this.talbeniaClass] ? 10 : 5;
                usesCharges = false;
                foreach (Talbenia q in TalbeniaHandler.talbeniaSlotHired)
                {
                    if (q != this && q != null)
                    {
                        // Each other hired teammate gains a share of its own cap: chargeCap 200
                        // and abilityStrength 25 give round(200 × 0.25) = 50. Unlike gainCharge,
                        // this does not clamp to the cap, and PassiveUpdate limits the meter it
                        // displays to 360.
                        q.charge += Mathf.RoundToInt(q.chargeCap * (this.abilityStrength * 0.01f));

                        if (PowerWeapCharacter.chargeActivation[talbeniaClass])
                        {
                            q.charge += PowerWeapCharacter.proWeaponPower(this.talbeniaClass);
                        }

                        q.updateCircle();
                    }
                }
                foreach (Cube c in CubeManager.currentCubes)
                    c.innerCubeRenderer.UpdateGraphics(true);
                break;
        }

        // Every ability reaches this point, so the power is marked active even for keys not in the
        // switch above.
        this.powerActive = true;
        this.powerActivate();
        // Duration = abilityDuration, times the "powerduration" multiplier when activation is on,
        // plus weapon power: 10 × 1.2 + 2 gives 14.
        this.activationTimeLeft = this.abilityDuration;

        if (ChargeCharacter.chargeActivation[this.talbeniaClass])
        {
            this.activationTimeLeft = this.abilityDuration * CoreUpgrades.percentageMultiplier("powerduration");
        }

        this.activationTimeLeft += PowerWeapCharacter.proWeaponPower(talbeniaClass);

        // A zero result leaves the previous abilityDurationTotal in place.
        if (this.activationTimeLeft != 0)
        {
            this.abilityDurationTotal = this.activationTimeLeft;
        }
        updateCircle();

        //add effect for "power meter reset"!
        if (this.portal == null) { return; }

        if (this.podiumSparkles != null) { this.podiumSparkles.Play(); }
        this.portal.Activate();
        // The ability icon is tinted through the shader's "_HueShift" property using this
        // character's color.
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("AbilityIcon"), this.powerCircle.transform.position, this.powerCircle.transform.rotation);
        go.renderer.material.SetFloat("_HueShift", hueShift(loveColor));

        if (usesCharges)
        {
            // With a portal, the use count is recomputed with CeilToInt, so abilityStrength 3.7
            // gives 4 uses here instead of the 3 set in the switch.
            powerUsesLeft = Mathf.CeilToInt(abilityStrength);
        }
        updateCircle();
        if (abilityKey == "autorotate") { Logic.mainLogic.holder.BotGuard(); }
        // Turning the pulse off ends PowerIsAvailable's wait loop, which then destroys the slash
        // loop effect.
        this.pulseComponent.enabled = false;
        foreach (Cube c in CubeManager.currentCubes)
            c.innerCubeRenderer.UpdateGraphics(true);
    }
    
    /// <summary>
    /// Recomputes abilityDurationTotal with the same formula pokeToActivate uses for
    /// activationTimeLeft, but without starting a power.
    /// </summary>
    public void UpdateAbilityDuration()
    {
        switch (abilityKey)
        {
            case "instantcharge":
                this.abilityDuration = ChargeCharacter.chargeActivation[this.talbeniaClass] ? 10 : 5;
            break;
        }

        this.abilityDurationTotal = this.abilityDuration;

        if (ChargeCharacter.chargeActivation[this.talbeniaClass] == true)
        {
            this.abilityDurationTotal = this.abilityDuration * CoreUpgrades.percentageMultiplier("powerduration");
        }

        this.abilityDurationTotal += PowerWeapCharacter.proWeaponPower(talbeniaClass);
    }

    /// <summary>
    /// Ends a power: it zeroes the meter, returns the portrait to idle, credits the second goal if
    /// this activation was marked, and undoes modes for scoremulti and instantcharge.
    /// </summary>
    public void powerActivationOver()
    {
        charge = 0;
        prog = 0;
        // Because prog is already 0, this call disables the pulse component and shows an empty
        // circle.
        updateCircle();
        powerActive = false;
        foreach (Cube c in CubeManager.currentCubes)
            c.innerCubeRenderer.UpdateGraphics(true);
        this.speakSound("powerdown");
        TalbeniaManager.TalbeniaCollection[CharacterKey].renderstateName = "idle";
        TalbeniaManager.TalbeniaCollection[CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[CharacterKey].artContainer.idle;
        if (activationPointCharge)
        {
            // The goal counter only rises when the level's secondGoalActivation names this
            // character's key or is "any".
            if (LevelManager.activeLevel.secondGoalActivation == this.CharacterKey || LevelManager.activeLevel.secondGoalActivation == "any")
            {
                Logic.targetPopped++;
            }
            activationPointCharge = false;
        }
        switch (abilityKey)
        {
            case "scoremulti":
                LevelBackground.Instance.EnableMatrixMode(false);
                foreach (Cube c in CubeManager.currentCubes)
                {
                    c.cellBonus = Cube.specialCell.None;
                }
                break;
            case "instantcharge":
                NyaBonusModeHandler.SetBonusMode(false);
            break;
        }
    }

    /// <summary>
    /// Builds the ability text for display. The key is matched in lowercase, and a key with no case
    /// keeps its raw abilityKey text. The "wildcard" case also sets usesCharges as a side effect.
    /// </summary>
    public string abilityDescription()
    {
        string key = this.abilityKey;
        // Any research state other than "ok" replaces the whole description with the evolving
        // label and that time.
        if (TalbeniaManager.sharedManager().researchTimeLeft(this.CharacterKey) != "ok")
        {
            return "EVOLVING (" + TalbeniaManager.sharedManager().researchTimeLeft(this.CharacterKey) + ")";
        }
        switch (this.abilityKey.ToLower())
        {
            case "scoremulti":
                key = formulateMultiplier(this.abilityStrength).ToUpper() + " " + CubeManager.debugColor(this.loveColor).ToUpper() + " SCORE FOR " + this.abilityDuration + " SECONDS";
                break;
            case "coinmulti":
                key = formulateMultiplier(this.abilityStrength).ToUpper() + " " + CubeManager.debugColor(this.loveColor).ToUpper() + " coins for " + this.abilityDuration + " seconds";
                break;
            case "boostenergy":
                key = "CHarge team with " + this.abilityStrength + " %";
                break;

            case "clockfreeze":
                key = "FREEZES TIME FOR " + this.abilityDuration + " sec";
                break;

            case "blockpop":
                key = "Pops " + this.abilityStrength + " blocks";
                break;

            case "switch":
                key = "Switch positions of two blocks " + this.abilityStrength + " times";
                break;
            case "points":
                key = "Ability broken";
                break;
            case "instantcharge":
                key = "Team gains " + this.abilityStrength + "% charge";
                break;
            case "wildcard":
                key = "Turn " + this.abilityStrength + " cells into wildcards";
                usesCharges = true;
                break;
            case "placecoins":
                key = "Covers cube in coin-bonus blocks";
                break;
            case "placemultipliers":
                key = "Covers cube in charge-bonus blocks";
                break;
            case "diagonal":
                key = "Allow diagonal pops " + this.abilityStrength + " times";
                break;
            case "rotate":
                key = "ROTATE LAYER " + this.abilityStrength + " TIMES";
                break;
            case "autorotate":
                key = "SPIN TO COMBO " + this.abilityStrength + " TIMES";
                break;
            case "sliceblock":
                key = "FIRE MAH LAZERR!!";
                break;
            case "null":
                key = "NO ABILITY";
                break;
            case "unknown":
                key = "?????";
                break;
        }

        // Non-robotic characters get two extra lines; chargePerBlock 12.8 is shown as "12 %".
        if (this.isRobotic == false)
        {
            key += "\nCHARGE PER BLOCK : " + Mathf.FloorToInt(this.chargePerBlock) + " %";
            key += "\nPOINTS PER % CHARGE : " + pointsPerSparecharge + " ";
        }

        // "unknown" replaces the text entirely, including the extra lines added above.
        if (this.abilityKey.ToLower() == "unknown") { key = "?????"; }

        return key;
    }

    /// <summary>
    /// Adds charge from popped blocks of chargeColor. Gain is ceil(chargevalue × chargePerBlock),
    /// then scaled by 1 + the team boost factor: chargevalue 3 with chargePerBlock 2.5 gives
    /// ceil(7.5) = 8, and a factor of 0.25 turns that into ceil(10) = 10. The result is clamped to
    /// chargeCap.
    /// </summary>
    public void gainCharge(int chargeColor, int chargevalue)
    {
        if (chargeColor != loveColor) { return; }
        if (powerActive) { return; }

        // The cap is recomputed before the fullness check so an upgrade toggle takes effect on the
        // next pop.
        this.chargeCap = chargeCap_base;
        if (ChargeCharacter.chargeActivation[talbeniaClass])
            this.chargeCap = Mathf.FloorToInt(chargeCap_base * CoreUpgrades.percentageMultiplier("charge"));

        // A full meter plays the no-charge clip and ignores the pop.
        if (charge >= chargeCap) { AudioSystem.PlayByKey("ccb_char_any_FullSoNoCharge"); return; }

        int charge_gain = Mathf.CeilToInt(chargevalue * this.chargePerBlock);

        float factor = TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, "boostenergy");
        if (factor != 0)
        {
            charge_gain = Mathf.CeilToInt(charge_gain * (1 + factor));
        }

        charge += charge_gain;

        if (charge >= chargeCap)
        {
            charge = chargeCap;
        }

        // updateCircle draws the current prog, not the new charge, so the visible rise comes from
        // PassiveUpdate's animation afterwards.
        updateCircle();
        this.speakSound("charge");
        TalbeniaHandler.mainHandler.StartCoroutine(TalbeniaHandler.mainHandler.GainChargeEffect(this));
        if (this.portal != null)
        {
            // A slash burst at the portal's dark circle, tinted with this character's color.
            GameObject particleBurst = UnityEngine.Object.Instantiate(Resources.Load("Effects/Slash"), portal.darkCircle.transform.position, portal.darkCircle.transform.rotation) as GameObject;
            ParticleSystem[] pss = particleBurst.GetComponentsInChildren<ParticleSystem>();
            Color qoobcol = colorAsGamecolor(this.loveColor);
            foreach (ParticleSystem psystem in pss) psystem.startColor = qoobcol;
        }
        ParticleEffectManager._instance.PlayGainChargeParticleEffect(hireSlotIndex);
    }

    /// <summary>
    /// Keeps a color-tinted slash loop at the portal while the meter is full, then destroys it once
    /// the pulse component is disabled, either by pokeToActivate or by updateCircle seeing a meter
    /// below full.
    /// </summary>
    IEnumerator PowerIsAvailable()
    {
        this.portal.slashLoopObject = UnityEngine.Object.Instantiate(Resources.Load("Effects/SlashLoop"), portal.darkCircle.transform.position, portal.darkCircle.transform.rotation) as GameObject;
        ParticleSystem[] pss = this.portal.slashLoopObject.GetComponentsInChildren<ParticleSystem>();
        Color qoobcol = colorAsGamecolor(this.loveColor);
        foreach (ParticleSystem psystem in pss) psystem.startColor = qoobcol;


        while (this.pulseComponent.enabled == true)
        {

            yield return null;
        }

        UnityEngine.Object.Destroy(this.portal.slashLoopObject);

    }

    /// <summary>
    /// Parses an RRGGBB string two hex digits at a time into opaque color bytes. Strings shorter
    /// than six characters make Substring throw, and non-hex digits make byte.Parse throw.
    /// </summary>
    static Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// Maps color indices 0 to 6 to their display colors; any other index, including the default
    /// -1, gives white.
    /// </summary>
    public static Color colorAsGamecolor(int col = -1)
    {
        switch (col)
        {            
            case 0:
                return HexToColor("D40000");
            case 1:
                return HexToColor("50E300");
            case 2:
                return HexToColor("58EEF0");
            case 3:
                return Color.magenta;
            case 4:
                return Color.yellow;
            case 5:
                return new Color(0, 0, 1, 0.4f);
            case 6:
                return new Color(1, 0.6f, 0, 1);
        }
        return Color.white;
    }

    /// <summary>
    /// Per-color value for the icon shader's "_HueShift" property; indices outside 0 to 6 give 0.
    /// </summary>
    public static float hueShift(int col = -1)
    {
        switch (col)
        {
            case 0:
                return 0;
            case 1:
                return 240;
            case 2:
                return 135;
            case 3:
                return 66.6f;
            case 4:
                return 310;
            case 5:
                return 0;
            case 6:
                return 335;
        }
        return 0;
    }

    /// <summary>
    /// Returns the active power's effect for pops of a color. It only applies while powerActive is
    /// set, and only when the color is this character's, the color is -1, or the character is
    /// robotic; otherwise it returns 0. Every qualifying call also plays the podium sparkles.
    /// </summary>
    public float multiplier(int color)
    {
        //multiplier is being used a lot, so it produces the particle effect paired with it
        if (color == loveColor || isRobotic || color == -1)
        {
            if (powerActive != false)
            {   
                

                if (this.podiumSparkles != null)
                {
                    podiumSparkles.Play();
                }
                // For "diagonal" and "autorotate", the fixed value applies only when asked about
                // color 0; other qualifying colors fall through to abilityStrength.
                if (abilityKey == "diagonal" && color == 0)
                {
                    return 9;
                }
                if (abilityKey == "autorotate" && color == 0)
                {
                    return 9;
                }
                if (abilityKey == "wildcard")
                {
                    return 9; //wild card catches all smiley color pops
                }
                if (abilityKey == "clockfreeze")
                {
                    return 9; //pops are smiley faces when Kai is active
                }
                return abilityStrength;
            }
        }
        return 0f;
    }
    //update the charge/ability meter

    public void updateCircle()
    {
        // Draws prog onto powerCircle, clamped to 360; for example, prog 90 gives a fill of 0.25.
        // The first call that sees a full meter while the pulse is off starts the charged
        // presentation, and the pulse flag keeps later full calls from repeating it.
        if (powerCircle == null) return;

        float prog = this.prog;

        if (this.prog >= 360)
        {
            prog = 360;
            if (pulseComponent != null && pulseComponent.enabled == false)
            {
                AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_MeterFilled");
                AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_MeterFilledLoop");
                this.pulseComponent.enabled = true;
                TalbeniaManager.TalbeniaCollection[CharacterKey].renderstateName = "charged";
                TalbeniaManager.TalbeniaCollection[CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[CharacterKey].artContainer.charged;
                if (portal != null) portal.StartCoroutine(PowerIsAvailable());
                // The arrow coroutine is only started while the arrow object is active in the
                // hierarchy.
                if ((chargeReadyArrow != null) && chargeReadyArrow.gameObject.activeInHierarchy) chargeReadyArrow.StartCoroutine(ShowNotificationArrow());
                if (ParticleEffectManager._instance != null)
                {
                    ParticleEffectManager._instance.gameObject.SetActive(true);
                    ParticleEffectManager._instance.StartCoroutine(StartChargedParticleEffect());
                }
                PlayFullyChargedEffect();
            }
        }
        else
        {
            // Below full, the pulse is switched off; this ends PowerIsAvailable's loop and lets
            // the next full meter replay the charged effects.
            pulseComponent.enabled = false;
        }

        powerCircle.fillAmount = prog / 360;
        powerCircle.MarkAsChanged();
        powerCircle.SetDirty();
    }

    /// <summary>
    /// Consumes one use of a count-based power. When no power is active, it only clears uses and
    /// charge.
    /// </summary>
    public void spendCharge()
    {

        if (powerActive == false)
        {
            powerUsesLeft = 0;
            updateCircle();
            charge = 0;
            return;
        }

        if (this.podiumSparkles != null)
        {
            podiumSparkles.Play();
        }
        powerUsesLeft--;
        // The meter shows the uses left: abilityStrength 4 with 3 left after the decrement gives
        // 270 degrees.
        this.prog = (powerUsesLeft / abilityStrength) * 360.0f;
        this.powerActive = (powerUsesLeft > 0);
        updateCircle();
        charge = 0;
        // The "bin" class ends its power after a single use, whatever count remains.
        if (talbeniaClass == "bin") { powerActivationOver(); }
		
        // Once the last use is gone, rotation is released and the portrait returns to idle.
        if (!powerActive)
        {
            Rotator.mainRotator.haltForAbility = false;
            TalbeniaManager.TalbeniaCollection[CharacterKey].renderstateName = "idle";
            TalbeniaManager.TalbeniaCollection[CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[CharacterKey].artContainer.idle;
        }
        this.chargeReadyArrow.uit.enabled = false;
    }

	/// <summary>
	/// Per-frame update. It animates the meter toward charge, runs a cutscene drain if one is set,
	/// and otherwise, while playing, runs down an active power or fills a robotic character's
	/// charge over time.
	/// </summary>
	public void PassiveUpdate()
	{
        if (voicehandle == null)
        {
            switch (talbeniaClass) //translation key to Portrait voice clip
            {
                case "alp": voicehandle = "e"; break;
                case "prim": voicehandle = "p"; break;
                case "clock": voicehandle = "g"; break;
                case "bin": voicehandle = "b"; break;
            }
        }
        
        // Outside the game, only the voice code is resolved.
        if (!MenuManager.InGame()) return;

        // Target meter angle: charge 50 of cap 200 gives 90 degrees, and overfilled charge is held
        // at 360.
        float metergoal = Mathf.Min(360, (this.charge / this.chargeCap) * 360);

        if (prog < metergoal)
        {
            if (!powerActive)
            {
                // The meter rises at 120 degrees per second, so empty to full takes 3 seconds; it
                // does not rise while a power runs.
                prog += Time.deltaTime * 120;
                if (prog > metergoal) prog = metergoal;
                if (AudioSystem.playSFX)
                {
                    float fac = prog / 360;
                    // The meter-up clip's pitch follows the fill fraction from 0 to 1.
                    AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_MeterUp", true).GetComponent<AudioPlayerFactorPitch>().Play(fac);
                }
            }
            updateCircle();
        }

        // A cutscene drain replaces all normal play logic for the frame.
        if (isCutsceneDischarge)
        {
            this.activationTimeLeft -= Time.deltaTime;

            // When the drain ends, the callback runs once and is cleared, abilityDuration is
            // restored from the cached value, and the meter and art go back to idle.
            if (this.activationTimeLeft <= 0)
            {
                this.isCutsceneDischarge = false;
                if (this.onDischargeComplete != null)
                {
                    onDischargeComplete();
                }
                this.onDischargeComplete = null;

                this.charge = 0;
                this.abilityDuration = cachedAbilityDuration;
                this.prog = 0;
                this.updateCircle();
                TalbeniaManager.TalbeniaCollection[CharacterKey].renderstateName = "idle";
                TalbeniaManager.TalbeniaCollection[CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[CharacterKey].artContainer.idle;

            }
            else
            {
                // The meter drains in proportion: 1 second left of a 2-second total gives 180
                // degrees.
                this.prog = (this.activationTimeLeft / this.abilityDurationTotal) * 360;
                this.updateCircle();
            }

            return;
        }

        if (!GameStateManager.IsPlaying) return;

        // While a power runs, charge stays at 0, and the meter follows either the remaining time
        // or the remaining uses.
        if (powerActive)
        {

            PlayActiveEffect();
            if (usesCharges == false)
            {
                this.activationTimeLeft -= Time.deltaTime;
                this.powerActive = (this.activationTimeLeft > 0);
                // Timed powers drain the meter: 4 seconds left of a total of 10 gives 144 degrees,
                // and reaching zero calls powerActivationOver.
                this.prog = (this.activationTimeLeft / this.abilityDurationTotal) * 360.0f;
                if (powerActive == false)
                { powerActivationOver(); }
            }
            else
            {
                this.prog = (this.powerUsesLeft / this.abilityStrength) * 360.0f;
                updateCircle();
                return;
            }
            updateCircle();
            charge = 0;
            return;


        }
        // Robotic characters fill at chargePerBlock per second: a base cap of 100 with
        // chargePerBlock 20 fills in 5 seconds.
        if (isRobotic == true)
        {

            if (powerActive == false)
            {
                if (prog < 360)
                {
                    chargeCap = chargeCap_base;
                    charge += Time.deltaTime * chargePerBlock;
                    prog = (charge / chargeCap) * 360;
                    if (charge < chargeCap)
                    {
                        float fac = prog / 360;
                        AudioSystem.PlayByKey("ccb_char_" + voicehandle + "_MeterUp", true).GetComponent<AudioPlayerFactorPitch>().Play(fac);
                    }
                    updateCircle();
                }
            }
        }
	}

    public void gainBotCharge()
    {
    }

    /// <summary>
    /// abilityDuration saved by Discharge and restored when the cutscene drain completes.
    /// </summary>
    float cachedAbilityDuration;
    /// <summary>
    /// While set, PassiveUpdate runs only the cutscene drain.
    /// </summary>
    bool isCutsceneDischarge;

    /// <summary>
    /// The method has been created to be used in cutscenes.
    /// </summary>
    /// <param name="duration">The time that it gets to discharge.</param>
    public void Discharge(float duration = 2f, System.Action onComplete = null)
    {
        // The ready arrow is hidden so it cannot appear during the cutscene.
        if (this.chargeReadyArrow != null)
            this.chargeReadyArrow.uit.enabled = false;


        this.isCutsceneDischarge = true;
        this.cachedAbilityDuration = this.abilityDuration;
        this.abilityDuration = duration;
        // The meter drains over this discharge's own duration, not a stale total.
        this.abilityDurationTotal = duration;
        // Drain time scales with the meter's fill: duration 2 at prog 270 gives 1.5 seconds and a
        // bonusChargeLeft of 75.
        this.activationTimeLeft = this.abilityDuration * (this.prog / 360);
        this.bonusChargeLeft = (this.prog / 360) * 100.0f;
        this.onDischargeComplete = onComplete;

        // The particle manager is re-enabled if needed so the repeating discharge effect can run
        // for the drain time.
        if (ParticleEffectManager._instance != null)
        {
            if (!ParticleEffectManager._instance.gameObject.activeInHierarchy)
            {
                ParticleEffectManager._instance.gameObject.SetActive(true);
            }
            ParticleEffectManager._instance.StartCoroutine(PlayDischargeEffect(activationTimeLeft));
        }
    }

    /// <summary>
    /// Completion callback passed to Discharge; PassiveUpdate runs it once, then clears it.
    /// </summary>
    System.Action onDischargeComplete;

    #region Sparkle effects
    /// <summary>
    /// Spawns count dark-circle effects at the portal, tinted with this character's color, waiting
    /// yieldTime seconds between each; powerActivate asks for 3.
    /// </summary>
    IEnumerator InstatiateCircles(int count, float yieldTime)
    {
        Color qoobcol = colorAsGamecolor(this.loveColor);
        int i = 0;
        while (i < count)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Effects/DarkCircle"), portal.darkCircle.position, portal.darkCircle.rotation) as GameObject;
            ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem psystem in pss) psystem.startColor = qoobcol;
            yield return new WaitForSeconds(yieldTime);
            i++;
        }
    }

    /// <summary>
    /// Records when the meter filled, checks tutorials for this class, then waits the delay plus
    /// 0.1 seconds. The arrow is shown only if the meter is still full and chargeReadyTime was not
    /// reset by a later fill, since a newer timestamp makes the elapsed test fail.
    /// </summary>
    IEnumerator ShowNotificationArrow()
    {
        chargeReadyTime = Time.time;
        TutorialManager.mainManager.CheckForTutorials("notused:" + this.talbeniaClass);
        yield return new WaitForSeconds(this.chargeReadyNotifierDelay + 0.1f);
        if ((Time.time - this.chargeReadyTime) > this.chargeReadyNotifierDelay)
        {
            if (this.charge >= this.chargeCap) { this.chargeReadyArrow.uit.enabled = true; }
        }

    }

	/// <summary>
	/// After half a second, repeats the fully-charged particles every 0.9 seconds while the meter
	/// stays full, the timer has time left and no power is running.
	/// </summary>
	IEnumerator StartChargedParticleEffect()
	{		
		yield return new WaitForSeconds(0.5f);
        while (this.charge >= this.chargeCap && GameTimer.mainTimer.timeLeft > 0 && !powerActive)
		{
			ParticleEffectManager._instance.PlayFullyChargedParticleEffect(hireSlotIndex);
			yield return new WaitForSeconds(0.9f);
		}
	}

    /// <summary>
    /// Throttles the gain-charge particles to at most one burst per activeEffectDelay seconds.
    /// </summary>
    void PlayActiveEffect()
    {
        if (Time.time > lastActiveEffectTime + this.activeEffectDelay)
        {
            this.lastActiveEffectTime = Time.time;
            ParticleEffectManager._instance.PlayGainChargeParticleEffect(hireSlotIndex);
        }
    }

    void PlayFullyChargedEffect()
    {
        ParticleEffectManager._instance.PlayGainChargeParticleEffect(hireSlotIndex);
    }

    /// <summary>
    /// Plays the gain-charge particles every half second until duration seconds have passed.
    /// </summary>
    IEnumerator PlayDischargeEffect(float duration)
    {
        float startTime = Time.time;
        while (startTime + duration > Time.time)
        {
            ParticleEffectManager._instance.PlayGainChargeParticleEffect(hireSlotIndex);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// For abilityDuration seconds, restarts the storm particles every half second and tweens them
    /// toward the main camera's rotation. It stops early if the storm system disappears or play
    /// stops.
    /// </summary>
    IEnumerator PlayStormEffect()
    {
        if (ParticleEffectManager.stormParticleSystemStatic != null)
        {
            float endTime = Time.time + this.abilityDuration;
            while (endTime > Time.time)
            {
                if (ParticleEffectManager.stormParticleSystemStatic == null)
                {
                    yield break;
                }

                if (!GameStateManager.IsPlaying)
                {
                    yield break;
                }
                TweenRotation.Begin(ParticleEffectManager.stormParticleSystemStatic.gameObject, this.abilityDuration, Camera.main.transform.rotation);
                ParticleEffectManager.stormParticleSystemStatic.gameObject.SetActive(true);
                ParticleEffectManager.stormParticleSystemStatic.Play();
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Draws charge effects from the portrait in hired slot 1 to slots 0 and 2, and plays their
    /// gain effect, using screen positions from the UI camera.
    /// </summary>
    private void ChargeNearbyQoobsEffect()
    {
        UICamera uicam = GameObject.FindObjectOfType(typeof(UICamera)) as UICamera;
        Camera cam = uicam.camera;
        if (cam == null) { return; }

        Vector3 center = Vector3.zero;
        Vector3 left   = Vector3.zero;
        Vector3 right  = Vector3.zero;

        // If slot 1 is empty, left stays at the zero vector, so both effects start from the screen
        // origin.
        if (TalbeniaHandler.talbeniaSlotHired.Length > 1 && TalbeniaHandler.talbeniaSlotHired[1] != null)
        {             
            left = cam.WorldToScreenPoint(TalbeniaHandler.talbeniaSlotHired[1].talbeniaPortrait.transform.position);
        }

        if (TalbeniaHandler.talbeniaSlotHired.Length > 0 && TalbeniaHandler.talbeniaSlotHired[0] != null)
        {
            TalbeniaHandler.mainHandler.StartCoroutine(TalbeniaHandler.mainHandler.GainChargeEffect(TalbeniaHandler.talbeniaSlotHired[0]));
            center = cam.WorldToScreenPoint(TalbeniaHandler.talbeniaSlotHired[0].talbeniaPortrait.transform.position);
            Cube.CreateChargeEffect(left.x, left.y, center.x, center.y, 1, 0.5f);
        }

        if (TalbeniaHandler.talbeniaSlotHired.Length > 2 && TalbeniaHandler.talbeniaSlotHired[2] != null)
        {
            TalbeniaHandler.mainHandler.StartCoroutine(TalbeniaHandler.mainHandler.GainChargeEffect(TalbeniaHandler.talbeniaSlotHired[2]));
            right = cam.WorldToScreenPoint(TalbeniaHandler.talbeniaSlotHired[2].talbeniaPortrait.transform.position);
            Cube.CreateChargeEffect(left.x, left.y, right.x, right.y, 1, 0.5f);
        }
    }
    #endregion Sparkle effects
}
