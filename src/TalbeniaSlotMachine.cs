/*
 * Coordinates three character reels and a fourth bin reel that shows a bot derived from the other
 * three. SpinAll starts every reel, and SlowAll sets the reels slowing one after another. Update
 * catches the first frame after all reels stop, then calls TeamSelectSetup.Instance.SpinComplete
 * and calculatePower. calculatePower looks up the three shown characters, picks a bot name with
 * calculateBinary, places it on binarySlot and keeps it in botName for HireAll. SetFateCharacters
 * passes the fate chance to the reels, which read fateCharacters whenever they reload their
 * wheels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TalbeniaSlotMachine : MonoBehaviour
{

    public TalbeniaSlotSpin binarySlot;

    public static TalbeniaSlotMachine instance;

    private string botName;
    public UILabel binaryGunLabel;

    public TalbeniaSlotSpin[] slots = new TalbeniaSlotSpin[3];

    public float spinVelocity = 50f;

    public float spinDelay = 0.5f;

    public float fateForce = 40f;

    internal List<Talbenia> fateCharacters;

    void Awake()
    {
        instance = this;
        // Child names are 1-based, so HireSlot_1 goes to slots[0]; a missing child leaves the
        // inspector value in place.
        for (int i = 1; i <= slots.Length; i++)
        {
            if (transform.FindChild("HireSlot_" + i))
            {
                slots[i - 1] = transform.FindChild("HireSlot_" + i).GetComponent<TalbeniaSlotSpin>();
            }
        }
    }


    private bool armBinary = false;

    public void calculatePower()
    {
        if (binarySlot == null)
            return;

        // Flushing first means the bin reel shows locked art whenever a guard below stops the
        // calculation.
        binarySlot.flushSlot();

        if (MapManager.focusNode.disableCharacterSelect == true)
            return;

        if (instance.slots[0].spinning || instance.slots[1].spinning || instance.slots[2].spinning)
            return;

        instance = this;

        if (slots[2].shownCharName == null)
            return;

        if (TalbeniaManager.TalbeniaCollection == null)
            return;

        if (!TalbeniaManager.TalbeniaCollection.ContainsKey(slots[2].shownCharName))
            return;

        // Only the third key is checked, so the first two must already be valid keys in
        // TalbeniaCollection.
        string power = calculateBinary(TalbeniaManager.TalbeniaCollection[slots[0].shownCharName],TalbeniaManager.TalbeniaCollection[slots[1].shownCharName],TalbeniaManager.TalbeniaCollection[slots[2].shownCharName]);
        binarySlot.placeCharacter(power) ;
        botName = power;

    }

    /// <summary>
    /// Counts the distinct loveColor values among the three characters; a null character adds 10
    /// plus its position (11, 12 or 13), so it counts as a separate color. Example: colors 2, 2 and
    /// 5 give two entries and BOT_WILDCARD, three of one color give BOT_CHROMABOMB, and three
    /// different colors give BOT_BLOCKPOP. The chosen bot's abilityKey is set in
    /// TalbeniaCollection, its name is tracked as an achievement trigger, and its localized WEAPON_
    /// label is shown.
    /// </summary>
    public static string calculateBinary(Talbenia alpha, Talbenia primer,Talbenia clocker)
    {
        List<int> colorPresents = new List<int>();
        // Returns an empty string while any reel spins, before touching the label or achievements.
        if (instance.slots[0].spinning || instance.slots[1].spinning || instance.slots[2].spinning)
            return String.Empty;

        int indexer = 0;
        foreach (Talbenia characterChosen in new Talbenia[]{ alpha,primer,clocker })
        {
            indexer++;
            if (characterChosen == null)
            {
                colorPresents.Add(10+indexer);
                continue;
            }
            if (!colorPresents.Contains(characterChosen.loveColor))
            {
                colorPresents.Add(characterChosen.loveColor);
            }
        }

        string finalCharacter = "BOT_BLOCKPOP";
        if (colorPresents.Count == 1)
        {
            TalbeniaManager.TalbeniaCollection["BOT_CHROMABOMB"].abilityKey = "chromabomb";
            finalCharacter = "BOT_CHROMABOMB";
        }
        if (colorPresents.Count == 2)
        {
            TalbeniaManager.TalbeniaCollection["BOT_WILDCARD"].abilityKey = "wildcard";
            finalCharacter = "BOT_WILDCARD";
        }
        if (colorPresents.Count == 3)
        {
            TalbeniaManager.TalbeniaCollection["BOT_BLOCKPOP"].abilityKey = "blockpop";
            finalCharacter = "BOT_BLOCKPOP";
        }
        AchievementManager.instance.trackStatic(finalCharacter, 1);
        instance.binaryGunLabel.text = LocalizationManager.GetFromKey("WEAPON_" + finalCharacter);
        return finalCharacter;
    }

    public void HireAll()
    {
        // Hiring is blocked while a tutorial index of 0 or more is set, and when the focused map
        // node disables character selection.
        if (TutorialManager.currentTutorial >= 0)
            return;
        if (MapManager.focusNode.disableCharacterSelect == true)
            return;
        calculatePower();
        foreach (TalbeniaSlotSpin slot in slots)
        {
			if (slot == null)
				continue;
			if(string.IsNullOrEmpty(slot.shownCharName))
                continue;
            
			if(slot.shownCharName == null)
                continue;
            
            
            TalbeniaHandler.mainHandler.hireTalbenia(TalbeniaManager.TalbeniaCollection[slot.shownCharName]);
            
        }
        
        // botName is set only by calculatePower, so it holds the last bot computed, even when the
        // call above returned early.
        if(botName!=null)
        TalbeniaHandler.mainHandler.hireTalbenia(TalbeniaManager.TalbeniaCollection[botName]);
    }
    
    public void SpinAll()
    {
        instance = this;
        instance.binaryGunLabel.text = "???";
        TalbeniaHandler.mainHandler.clearQoobs();
        binarySlot.flushSlot();
        foreach (TalbeniaSlotSpin slot in slots)
        {
            Spin(slot);
        }
    }

    public void SlowAll()
    {
        StartCoroutine(SlowAllRoutine());
    }

    /// <summary>
    /// Slows the reels in order with spinDelay between them: with a delay of 0.5, the third reel
    /// starts slowing 1.0 second after the first.
    /// </summary>
    IEnumerator SlowAllRoutine()
    {
        foreach (TalbeniaSlotSpin slot in slots)
        {
            Slow(slot);
            yield return new WaitForSeconds(spinDelay);
        }

    }

    public void Spin(TalbeniaSlotSpin slot)
    {
        if (slot == null)
            return;
        binarySlot.flushSlot();
        slot.gameObject.SetActive(true);
        slot.velocity = spinVelocity;
        slot.spinning = true;
    }

    /// <summary>
    /// slotIndex is 1-based here and in Slow(int), so Spin(1) acts on slots[0].
    /// </summary>
    public void Spin(int slotIndex)
    {
        Spin(slots[slotIndex - 1]);
    }

    public void Slow(TalbeniaSlotSpin slot)
    {
        if (slot == null)
            return;

        slot.slowing = true;
    }
    public void Slow(int slotIndex)
    {
        Slow(slots[slotIndex - 1]);
    }

    /// <summary>
    /// Stops at the first null slot and reports false, so reels after a null entry are not checked.
    /// </summary>
    bool InSpin()
    {
        foreach (TalbeniaSlotSpin slot in slots)
        {
            if (slot == null)
                return false;
            if (slot.spinning)
                return true;
        }

        return false;
    }

    void Update()
    {
        // armBinary latches during any spin, so the completion work below runs once, on the first
        // frame after all reels stop.
        if (InSpin())
        {
            armBinary = true;
            return;
        }

        if (armBinary == true)
        {
            TeamSelectSetup.Instance.SpinComplete();
            armBinary = false;
            calculatePower();
        }
    }

    /// <summary>
    /// fateFrc is a percentage: each reel lands on its fate character with a chance of fateFrc/100.
    /// Reels read the list only in loadCharacterWheel.
    /// </summary>
    public void SetFateCharacters(float fateFrc, Talbenia[] fateChars)
    {
        fateCharacters = new List<Talbenia>();
        foreach (Talbenia ch in fateChars)
        {
            fateCharacters.Add(ch);
        }
        fateForce = fateFrc;

        foreach (TalbeniaSlotSpin slot in slots)
        {
            slot.fateForce = fateFrc;
        }
    }
}
