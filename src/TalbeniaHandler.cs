/*
 * Keeps hired characters in a static four-slot array, one slot per class, and drives their podium
 * objects, charge and powers. TalbeniaManager pushes fresh data through
 * mainHandler.updateFromManager, which rebuilds the sorted market and empties the slots for
 * hireTalbenia and checkForcedCharacters to fill. During play, Charge, getCharacterAffectedStat
 * and Update read the slots. colorForSide caches side colours derived from the hires until
 * updateFromManager or resetGameCaches clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TalbeniaHandler : MonoBehaviour
{
    private const float snapTime = 0.1f;
    public Camera cam;
    public Statistics statistics;

    public GameObject[] hireSlots;

    public ParticleSystem[] sparkleParticleSystems;

    /// <summary>
    /// Static, so hires outlive scene loads and every handler instance shares them. hireTalbenia
    /// places alp in 0, prim in 1, clock in 2 and bin or robotic characters in 3. Several methods
    /// replace the whole array instead of clearing its entries.
    /// </summary>
    public static Talbenia[] talbeniaSlotHired = new Talbenia[4];
    public ChargeReadyNotifier[] chargeReadyNotifiers;
    public Talbenia pokedTalbenia;
    public Talbenia upgradableTalbenia;

    public TalbeniaSlotMachine slotMachine;
    public List<Talbenia> disabledQoobs;

    public UIRoot uiRoot;

    private Material emptySlotMaterial;

    private bool hiringEnabled;

    private Material[] talbeniaPodiumSlots;
    private bool isTalbeniaSelected;
    private int selectedTalbenia;

    private bool snapping;
    private float snapTimer;
    private Vector3 snapStart;
    private Vector3 snapTarget;

    public ArrayList qoobsMarket;

    private bool slotFound;

    private int selectedSlot;
    private float sideScroller;

    private float sideScrollerStarter;

    private int prevSlot;

    private int[] slotFilledWith;

    private int moneyLeft;

    private void Awake()
    {
        this.qoobsMarket = new ArrayList();
        this.slotFilledWith = new int[3];
        this.slotFilledWith[0] = -1;
        this.slotFilledWith[1] = -1;
        this.slotFilledWith[2] = -1;
        // The slot array is static, so hires with a portal left from before this load are ended
        // and hidden here, one by one.
        this.DisableViews();
        this.checkEmptySlots();
        this.findSlots();
    }

    private void findSlots() {}

    /// <summary>
    /// Shows each podium exactly when its slot holds a character. hireSlots may have at most four
    /// entries, since its indices also index the slot array.
    /// </summary>
    private void checkEmptySlots()
    {
        if (talbeniaSlotHired == null)
        {
            return;
        }

        if (this.hireSlots[0] == null)
        {
            return;
        }

        for (int i = 0; i < hireSlots.Length; i++) 
        {
            this.hireSlots[i].SetActive(talbeniaSlotHired[i] != null);
        }
    }

    /// <summary>
    /// Unity calls this after a scene loads; it re-syncs podium visibility with the slots that
    /// outlived the old scene.
    /// </summary>
    public void OnLevelWasLoaded()
    {
        this.findSlots();
        this.checkEmptySlots();
    }

    private void Start () 
    {
        // Static handle used by TalbeniaManager to push refreshed character data once loading
        // finishes.
        TalbeniaHandler.mainHandler = this;
    }

    /// <summary>
    /// Side colours built by colorForSide and shared by all instances. Null means not built yet,
    /// and clearing it makes the next call recompute from the current hires.
    /// </summary>
    private static int[] cacheColors;

    /// <summary>
    /// Counts hires whose loveColor equals color, but only when color is among the first three
    /// cached sides; otherwise returns 0. Example: with cache {3,0,2} and hires coloured 3, 3 and
    /// 1, color 3 gives 2.
    /// </summary>
    private int colorCheck(int color)
    {
        int ammount = 0;
        if (cacheColors[0] != color && cacheColors[1] != color && cacheColors[2] != color)
        {
            return 0;
        }

        foreach (Talbenia talbenia in talbeniaSlotHired)
        {
            if (talbenia != null && talbenia.loveColor == color)
            {
                ammount += 1;
            }
        }

        return ammount;
    }

    /// <summary>
    /// An index at or beyond the level's colour count becomes a random valid one, so on a
    /// two-colour level side 2 maps to side 0 or 1. The cache is built on first use, and only
    /// entries 0 to 2 are filled, so any further entries stay 0.
    /// </summary>
    public int colorForSide(int index)
    {
        int colorCount = LevelManager.colorCount();

        if (index >= colorCount)
        {
            index = UnityEngine.Random.Range(0, colorCount);
        }

        if (cacheColors != null)
        {
            if (index >= cacheColors.Length)
            {
                index = UnityEngine.Random.Range(0, cacheColors.Length);
            }

            return cacheColors[index];
        }

        cacheColors = new int[colorCount];

        cacheColors[0] = this.populateBlockAspect(0);
        cacheColors[1] = this.populateBlockAspect(1);
        if (colorCount >= 3)
        {
            cacheColors[2] = this.populateBlockAspect(2);
        }

        return cacheColors[index];
    }

    /// <summary>
    /// Derives one side's colour from the hired loveColors while keeping sides distinct. The alp
    /// colour takes side 0, and prim and clock colours are used unless they repeat an earlier side,
    /// in which case a substitute is returned. With no usable hire, the defaults 6, 2 and 1 apply.
    /// Each branch returns, so their order matters. Example: on a two-colour level with alp and
    /// prim both 3, index 0 returns 3 at once, and index 1 reaches the two-colour block and returns
    /// 0.
    /// </summary>
    private int populateBlockAspect(int index)
    {
        if (talbeniaSlotHired[0] != null && index == 0)
        {
            return talbeniaSlotHired[0].loveColor;
        }

        if (talbeniaSlotHired[0] == null && talbeniaSlotHired[1] != null && index == 1)
        {
            return talbeniaSlotHired[1].loveColor;
        }

        int colorCount = LevelManager.colorCount();

        if (talbeniaSlotHired[0] == null && talbeniaSlotHired[2] != null && index == 2)
        {
            return talbeniaSlotHired[2].loveColor;
        }

        // Reads slot 0 without a null check, so it relies on the earlier branch having returned
        // when that slot is empty; an empty slot 2 counts as no colour 5.
        if (talbeniaSlotHired[1] != null && index == 1)
        {
            if (talbeniaSlotHired[1].loveColor != talbeniaSlotHired[0].loveColor)
            {
                return talbeniaSlotHired[1].loveColor;
            }
            else if (talbeniaSlotHired[1].loveColor == 2 && (talbeniaSlotHired[2] == null || talbeniaSlotHired[2].loveColor != 5))
            {
                return 4;
            }
        }

        // On a two-colour level where alp and prim share a colour, the prim side gets 0, or 4 when
        // the shared colour is 0, so both sides differ.
        if (colorCount == 2 && talbeniaSlotHired[0] != null && talbeniaSlotHired[1] != null && talbeniaSlotHired[0].loveColor == talbeniaSlotHired[1].loveColor)
        {
            if (index == 0)
            {
                return talbeniaSlotHired[0].loveColor == 1 ? 5 : 1;
            }
            else if (index == 1)
            {
                return talbeniaSlotHired[0].loveColor == 0 ? 4 : 0;
            }
        }

        if (talbeniaSlotHired[2] != null && index == 2 && talbeniaSlotHired[2].loveColor != talbeniaSlotHired[0].loveColor && (talbeniaSlotHired[1] == null || talbeniaSlotHired[2].loveColor != talbeniaSlotHired[1].loveColor))
        {
            return talbeniaSlotHired[2].loveColor;
        }

        // When all three share one colour, sides 1 and 2 get substitutes that differ from it and
        // from each other.
        if (talbeniaSlotHired[2] != null && talbeniaSlotHired[1] != null && talbeniaSlotHired[0] != null && talbeniaSlotHired[0].loveColor == talbeniaSlotHired[1].loveColor && talbeniaSlotHired[1].loveColor == talbeniaSlotHired[2].loveColor)
        {
            if (index == 1)
            {
                return talbeniaSlotHired[0].loveColor == 1 ? 5 : 1;
            }
            else if (index == 2)
            {
                return talbeniaSlotHired[0].loveColor == 0 ? 4 : 0;
            }
        }

        if (index == 0)
        {
            return 6;
        }
        else if (index == 1)
        {
            return 2;
        }
        else if (index == 2)
        {
            return 1;
        }

        return index;
    }

    /// <summary>
    /// Runs when TalbeniaManager finishes loading. The colour cache is cleared even when no
    /// characters loaded, but in that case the market and slots are left unchanged.
    /// </summary>
    public void updateFromManager()
    {
        if (this.hireSlots[0] == null)
        {
            return;
        }

        cacheColors = null;

        if (TalbeniaManager.TalbeniaCollection.Count == 0)
        {
            return;
        }

        if (this.qoobsMarket.Count != 0)
        {
            foreach (Talbenia availableQb in this.qoobsMarket)
            {
                UnityEngine.Object.Destroy(availableQb.talbeniaSelector);
            }
        }

        this.qoobsMarket = new ArrayList();

        foreach (Talbenia talbenia in TalbeniaManager.TalbeniaCollection.Values)
        {
            this.qoobsMarket.Add(talbenia);
        }

        this.qoobsMarket.Sort(new TalbeniaComparer());
        // The old hires are reset while the array still holds them; swapping the array first would
        // leave them charged.
        this.resetTalbeniaCharge();
        talbeniaSlotHired = new Talbenia[4];
    }

    public static void resetGameCaches()
    {
        TalbeniaHandler.cacheColors = null;
    }

    public void DisableViews()
    {
        StartCoroutine(this.CharDissapearEffect());
    }

    /// <summary>
    /// Ends each hire's game state, zeroes its charge and progress and redraws its circle; the
    /// hires stay in their slots.
    /// </summary>
    public void resetTalbeniaCharge()
    {
        for (int i = 0; i < this.hireSlots.Length; i++)
        {
            if (this.hireSlots[i] == null)
            {
                continue;
            }
        }

        if (talbeniaSlotHired == null)
        {
            return;
        }

        foreach (Talbenia qooob in talbeniaSlotHired)
        {
            if (qooob != null)
            {
                qooob.endOfGame();
                qooob.charge = 0f;
                qooob.prog = 0f;
                qooob.updateCircle();
            }
        }
    }

    public void SetFateCharacters(float fateForce, Talbenia[] fateQoobs)
    {}

    public void SetDisabledCharacters()
    {}

    public void DisableHiring()
    {
        this.resetTalbeniaCharge();
        this.hiringEnabled = false;
    }

    /// <summary>
    /// Applies the focused map node's rules. Disabled selection or a forced alp empties the slots,
    /// then the forced alp, clock and prim characters are hired, then a bin character derived from
    /// them. A missing key makes the dictionary indexer throw KeyNotFoundException; for alp, the
    /// miss is logged first.
    /// </summary>
    public void checkForcedCharacters()
    {
        if (MapManager.focusNode == null)
        {
            return;
        }

        if (MapManager.focusNode.disableCharacterSelect == true)
        {
            this.clearQoobs();
        }

        if (MapManager.focusNode.forcedCharacterAlpha != null)
        {
            this.clearQoobs();
        }

        if (MapManager.focusNode.forcedCharacterAlpha != null)
        {
            if (TalbeniaManager.TalbeniaCollection.ContainsKey(MapManager.focusNode.forcedCharacterAlpha) == false)
            {
                Debug.LogError(MapManager.focusNode.forcedCharacterAlpha + " not found in " + TalbeniaManager.TalbeniaCollection.Count);
            }

            Talbenia qob = TalbeniaManager.TalbeniaCollection[MapManager.focusNode.forcedCharacterAlpha];

            this.hireTalbenia(qob);
        }

        if (MapManager.focusNode.forcedCharacterClocker != null)
        {
            Talbenia qob = TalbeniaManager.TalbeniaCollection[MapManager.focusNode.forcedCharacterClocker];
            this.hireTalbenia(qob);
        }

        if (MapManager.focusNode.forcedCharacterPrimer != null)
        {
            Talbenia qob = TalbeniaManager.TalbeniaCollection[MapManager.focusNode.forcedCharacterPrimer];
            this.hireTalbenia(qob);
        }

        // getCharacter passes null for any forced character that isn't set, and an empty result
        // key means no bin is hired.
        if (MapManager.focusNode.forcedCharacterBinary != null)
        {
            Talbenia primer = this.getCharacter(MapManager.focusNode.forcedCharacterPrimer);
            Talbenia clocker = this.getCharacter(MapManager.focusNode.forcedCharacterClocker);
            Talbenia alpha = this.getCharacter(MapManager.focusNode.forcedCharacterAlpha);

            string key = TalbeniaSlotMachine.calculateBinary(alpha, primer, clocker);

            if (key == string.Empty)
            {
                return;
            }

            this.hireTalbenia(TalbeniaManager.TalbeniaCollection[key]);
        }
    }

    /// <summary>
    /// A null key gives null rather than throwing; an unknown key still throws.
    /// </summary>
    private Talbenia getCharacter(string key)
    {
        if (key == null)
        {
            return null;
        }
               
        return TalbeniaManager.TalbeniaCollection[key];
    }

    private void ActivateTalbeniaPower(int talbenia)
    {}

    /// <summary>
    /// Returns false when there is no array or the slot is empty; otherwise returns that hire's
    /// powerActive flag.
    /// </summary>
    public bool IsTalbeniaPowerActivated(int slotIndex)
    {
        if (talbeniaSlotHired == null || talbeniaSlotHired.Length < slotIndex || talbeniaSlotHired[slotIndex] == null)
        {
            return false;
        }

        return (talbeniaSlotHired[slotIndex].powerActive);
    }

    public bool coinSpawnerActive()
    {
        return this.IsTalbeniaPowerActivated(0);
    }

    public void DeactivateTalbeniaPower(int talbenia)
    {}

    /// <summary>
    /// Answers a bonus query from the hired abilities, returning 0 when none applies. Slots 0, 1
    /// and 3 each answer only for their own abilityKey, and slot 2 answers only for clockfreeze.
    /// Example: scoremulti, with an alp holding coinmulti and a prim holding scoremulti, returns 0,
    /// because a hired alp stops both multiplier keys from reaching the prim.
    /// </summary>
    public float getCharacterAffectedStat(int color, string bonuskey)
    {
        if (bonuskey == "diagonal" || bonuskey == "autorotate")
        {
            return 0f;
        }

        float sum = 0f;

        if (talbeniaSlotHired == null)
        {
            Debug.Log("No slots!");
            return 0f;
        }

        switch (bonuskey)
        {
            case "clockfreeze": return this.IsTalbeniaPowerActivated(2) ? 1f : 0f;
            default:
                if (talbeniaSlotHired[0] != null)
                {
                    if (talbeniaSlotHired[0].abilityKey == bonuskey)
                    {
                        return this.IsTalbeniaPowerActivated(0) ? talbeniaSlotHired[0].multiplier(color) : 0f;
                    }

                    if (bonuskey == "scoremulti" || bonuskey == "coinmulti")
                    {
                        return 0f;
                    }
                }

                if (talbeniaSlotHired[1] != null && talbeniaSlotHired[1].abilityKey == bonuskey)
                {
                    return this.IsTalbeniaPowerActivated(1) ? talbeniaSlotHired[1].multiplier(color) : 0f;
                }

                // A matching query spends a charge from the robotic slot each time its power is
                // found active.
                if (talbeniaSlotHired[3] != null && talbeniaSlotHired[3].abilityKey == bonuskey)
                {
                    if (this.IsTalbeniaPowerActivated(3))
                    {
                        talbeniaSlotHired[3].spendCharge();
                        return 1f;
                    }

                    return 0f;
                }

                return sum;
        }
    }

    /// <summary>
    /// Robotic characters are skipped and gain no charge from cleared blocks.
    /// </summary>
    public void Charge(int color, int blocks)
    {
        if (talbeniaSlotHired == null)
        {
            return;
        }

        foreach (Talbenia talbenia in talbeniaSlotHired)
        {
            if (talbenia != null)
            {
                if (talbenia.isRobotic != true)
                {
                    talbenia.gainCharge(color, blocks);
                }
            }
        }
    }

    /// <summary>
    /// Puts the character in its class slot and wires that slot's podium, portrait, charge arrow,
    /// pulse, portal, collider and sparkles into it. Achievement tracking and Discharge run before
    /// the art and array checks, so they happen even when the hire aborts. A previous occupant of
    /// the slot is overwritten without a reset.
    /// </summary>
    public void hireTalbenia(Talbenia qb)
    {
        if (qb == null)
        {
            Debug.LogError("Was trying to hire a character that doesnt exist");
            return;
        }

        AchievementManager.instance.trackStatic(qb.CharacterKey, 1);
        qb.Discharge(2f);

        this.gameObject.SetActive(true);

        if (qb.artContainer == null)
        {
            Debug.LogError("Missing art pack");
            return;
        }

        if (talbeniaSlotHired == null)
        {
            Debug.LogError("NO ARRAY");
            return;
        }

        // Class takes precedence over robotic: alp goes to 0, prim to 1, clock to 2 and bin to 3,
        // while other classes go to 3 if robotic, else 0. The three per-slot arrays need an entry
        // at that index.
        int slotIndex = 0;

        if (qb.isRobotic == true)
        {
            slotIndex = 3;
        }

        if (qb.talbeniaClass == "alp")
        {
            slotIndex = 0;
        }

        if (qb.talbeniaClass == "clock")
        {
            slotIndex = 2;
        }

        if (qb.talbeniaClass == "prim")
        {
            slotIndex = 1;
        }

        if (qb.talbeniaClass == "bin")
        {
            slotIndex = 3;
        }

        this.hireSlots[slotIndex].SetActive(true);

        talbeniaSlotHired[slotIndex] = qb;
        qb.hireSlotIndex = slotIndex;
        qb.talbeniaPodium = this.hireSlots[slotIndex];
        qb.talbeniaPodium.SetActive(true);

        qb.chargeReadyArrow = this.chargeReadyNotifiers[slotIndex];
        qb.chargeReadyArrow.uit.enabled = false;

        qb.talbeniaPodium.transform.parent.gameObject.SetActive(true);
        qb.talbeniaPortrait = qb.talbeniaPodium.transform.FindChild("Portrait").gameObject;
        PortraitRenderer portrait = qb.talbeniaPortrait.GetComponent<PortraitRenderer>();

        qb.locked = false;

        portrait.AssignToTalbenia(qb, true);

        qb.artContainer.checkArt(true);

        qb.talbeniaPodium.gameObject.SetActive(true);
        qb.pulseComponent = hireSlots[slotIndex].GetComponentInChildren<AbilityPulsating>();
        qb.clickArea = qb.talbeniaPodium.GetComponentInChildren<Collider>();
        qb.portal = hireSlots[slotIndex].GetComponentInChildren<Portal>();
        qb.powerCircle = qb.pulseComponent.GetComponent<UITexture>();
        qb.podiumSparkles = sparkleParticleSystems[slotIndex];

        qb.pulseComponent.SetAbilityIcon(qb.loveColor);

        // Without a collider the character can't be poked in Update, so the sparkles are skipped.
        if (qb.clickArea == null)
        {
            Debug.LogError("NO Click area");
            return;
        }

        if (qb.podiumSparkles != null)
        {
            qb.podiumSparkles.Play();
        }

        if (qb.podiumSparkles != null)
        {
            qb.podiumSparkles.startColor = Talbenia.colorAsGamecolor(qb.loveColor);
        }
    }

    /// <summary>
    /// Shows the zapped state on the collection's instance for this key. After 0.5 seconds it
    /// restores idle only if the state is still zapped, so a state set in the meantime is kept. bin
    /// characters are skipped.
    /// </summary>
    public IEnumerator GainChargeEffect(Talbenia talbenia)
    {
        if (TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].talbeniaClass == "bin")
        {
            yield break;
        }

        if (TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].currentRenderState == TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].artContainer.idle)
        {
            TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].renderstateName = "zapped";
            TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].artContainer.zapped;
        }

        yield return new WaitForSeconds(0.5f);

        if (TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].currentRenderState == TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].artContainer.zapped)
        {
            TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].renderstateName = "idle";
            TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[talbenia.CharacterKey].artContainer.idle;
        }
    }

    /// <summary>
    /// Empties slots 0 to 2 and hides their podiums. Replacing the array also drops a slot-3
    /// character but leaves its podium's active state as it is.
    /// </summary>
    public void clearQoobs()
    {
        this.resetTalbeniaCharge();

        foreach (Talbenia qb in talbeniaSlotHired)
        {
            if (qb != null)
            {
                qb.charge = 0f;
                qb.updateCircle();
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (i >= 3)
            {
                break;
            }

            talbeniaSlotHired[i] = null;
            this.hireSlots[i].SetActive(false);
        }

        talbeniaSlotHired = new Talbenia[4];
    }

    /// <summary>
    /// Unlike clearQoobs, keeps everyone hired and skips endOfGame; only the charge is zeroed.
    /// </summary>
    public void clearTiredQoobs()
    {
        foreach (Talbenia qb in talbeniaSlotHired)
        {
            if (qb != null)
            {
                qb.charge = 0f;
                qb.updateCircle();
            }
        }
    }

    public void SetQoobsToIdle()
    {
        foreach (Talbenia qb in talbeniaSlotHired)
        {
            if (qb != null)
            {
                TalbeniaManager.TalbeniaCollection[qb.CharacterKey].renderstateName = "idle";
                TalbeniaManager.TalbeniaCollection[qb.CharacterKey].currentRenderState = TalbeniaManager.TalbeniaCollection[qb.CharacterKey].artContainer.idle;
            }
        }
    }

    /// <summary>
    /// PassiveUpdate runs every frame for each hire, whether or not the game is playing. Clicks
    /// count only while playing, and only the first hire whose clickArea was hit is poked.
    /// </summary>
    private void Update () 
    {
        foreach (Talbenia qb in talbeniaSlotHired)
        {
            if (qb != null)
            {
                qb.PassiveUpdate();
            }
        }

        if (GameStateManager.IsPlaying)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                Ray ray = this.cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    foreach (Talbenia qb in talbeniaSlotHired)
                    {
                        if (qb != null && hit.collider == qb.clickArea)
                        {
                            qb.pokeToActivate();
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides each hired podium and refreshes ability durations, then starts the staggered reveal.
    /// PrepareGamemode runs at once, not after the reveal, and the reveal indexes hireSlots for all
    /// four slots.
    /// </summary>
    public void GameStarted()
    {
        if (ParticleEffectManager._instance != null)
        {
            ParticleEffectManager._instance.StopAllParticleSystems();
        }

        for (int i = 0; i < talbeniaSlotHired.Length; i++)
        {
            if (talbeniaSlotHired[i] == null)
            {
                continue;
            }

            this.hireSlots[i].SetActive(false);
            talbeniaSlotHired[i].UpdateAbilityDuration();
        }

        StartCoroutine(this.CharsShowEffect());
        LevelManager.instance.gameMode.PrepareGamemode();
    }

    public ParticleSystem[] slotParticles;

    /// <summary>
    /// Waits 0.3 seconds after each hire with a portal, so three such hires appear at about 0, 0.3
    /// and 0.6 seconds.
    /// </summary>
    private IEnumerator CharsShowEffect()
    {
        for (int i = 0; i < talbeniaSlotHired.Length; i++)
        {
            this.hireSlots[i].SetActive(talbeniaSlotHired[i] != null);

            if (talbeniaSlotHired[i] == null)
            {
                this.hireSlots[i].SetActive(false);
                continue;
            }

            if (talbeniaSlotHired[i].portal == null)
            { 
                continue;
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Walks the slots from last to first. Hires without a portal are neither ended nor hidden, and
    /// each ended one adds a 0.3 second wait.
    /// </summary>
    private IEnumerator CharDissapearEffect()
    {
        for (int i = talbeniaSlotHired.Length - 1; i >= 0; i--)
        {
            {
                if (talbeniaSlotHired[i] == null)
                {
                    continue;
                }

                if (talbeniaSlotHired[i].portal == null)
                {
                    continue;
                }

                talbeniaSlotHired[i].endOfGame();
                this.hireSlots[i].SetActive(false);

                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// Set in Start. TalbeniaManager refreshes it after a reload and skips that step while it is
    /// null.
    /// </summary>
    public static TalbeniaHandler mainHandler;
}
