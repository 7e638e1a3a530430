/*
 * Loads character definitions from a cached or downloaded JSON document into a static dictionary
 * keyed by character key, and keeps unlock levels and research finish times in PlayerPrefs.
 * loadFromServer starts the reload coroutine only while keepCache is false; flushServer clears
 * that flag, and unlockTalbenia flushes so the locked flags are rebuilt. A reload reuses the
 * Talbenia instance already stored under each key. When it ends, it sets readyToPlay, tells
 * TalbeniaHandler.mainHandler to refresh and reopens the core screen if that is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class TalbeniaManager : MonoBehaviour
{
    private string serverStatusDisplay;

    public static bool readyToPlay;
    public static bool keepCache;
    public TalbeniaStatesContainer[] talbeniaTextures;
    public static string lastUnlockedCharacter;

    public ArrayList Upgradables;
    public static Dictionary<string, Talbenia> TalbeniaCollection; // people: this holds all the qoobs from the JSON.
    private static JSONNode charactersJSON;
    public static TalbeniaManager sharedManager()
    {
        return TalbeniaManager.sharedTalbeniaManager;
    }

    public static TalbeniaManager sharedTalbeniaManager = null; // make the Qoobmanager a singleton

    /// <summary>
    /// The last instance to wake becomes the shared one and starts loading at once.
    /// </summary>
    private void Awake()
    {
        TalbeniaManager.sharedTalbeniaManager = this;
        this.loadFromServer();
    }

    public Talbenia randomTalbenia()
    {
        return null;
    }

    public void flushServer()
    {
        TalbeniaManager.keepCache = false;
        this.loadFromServer();
    }

    /// <summary>
    /// Whole seconds since a fixed UTC epoch. Only differences with values this class stored are
    /// used, so the epoch's offset cancels out.
    /// </summary>
    private static int nowTime()
    {
        System.DateTime epoc = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        return (int)(System.DateTime.UtcNow - epoc).TotalSeconds;
    }

    public void rushResearch(string characterKey)
    {}

    /// <summary>
    /// Only one research runs at a time, held in TalbeniaResearchManager.researchTarget. The finish
    /// time is stored as now plus evolutionSeconds: at time 1000, with the 160 set on load, 1160 is
    /// written.
    /// </summary>
    public void startTalbeniaResearch(Talbenia character)
    {
        if (TalbeniaResearchManager.researchTarget != null)
        {
            ScoreFlash.Push("QUEUE FULL!");
            return;
        }

        TalbeniaResearchManager.researchTarget = character.CharacterKey;

        AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Start");
        
        ScoreFlash.Push("RESEARCH BEGUN!");

        PlayerPrefs.SetInt("researchdone_" + character.CharacterKey, TalbeniaManager.nowTime() + character.evolutionSeconds);

        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.TalbeniaCore, "Screen - Core");
    }

    /// <summary>
    /// Reads the finish time stored under mode + "done_" + key. PlayerPrefs returns 0 for a missing
    /// key, which is treated as nothing pending. Otherwise returns the finish time minus now,
    /// clamped at 0: finish 1160 at time 1100 gives 60.
    /// </summary>
    public int secondLeft(string mode, string talbeniaKey)
    {
        int doneTime = PlayerPrefs.GetInt(mode + "done_" + talbeniaKey);

        if (doneTime == 0)
        {
            if (mode == "research")
            {
                this.rushResearch(talbeniaKey);
            }

            return 0;
        }

        int secondsLeft = Mathf.FloorToInt(-1 * (TalbeniaManager.nowTime() - doneTime));

        if (secondsLeft < 0)
        {
            secondsLeft = 0;
        }

        return secondsLeft;
    }

    /// <summary>
    /// Reports "ok" when no research is recorded or it has finished; otherwise returns the
    /// remaining seconds as text.
    /// </summary>
    public string researchTimeLeft(string talbeniaKey)
    {
        int doneTime = PlayerPrefs.GetInt("researchdone_" + talbeniaKey);

        if (doneTime == 0)
        {
            return "ok";
        }

        int secondsLeft = this.secondLeft("research", talbeniaKey);
        if (secondsLeft <= 0)
        {
            this.rushResearch(talbeniaKey);
            return "ok";
        }

        return secondsLeft + " secs left";
    }

    /// <summary>
    /// Missing keys read as level 0, and rocket reads as at least level 1 even with nothing stored.
    /// </summary>
    public int characterLevel(string charkey)
    {
        if (charkey == null)
        {
            return 0;
        }

        int level = PlayerPrefs.GetInt("qooblevel_" + charkey);

        if (level < 1 && charkey == "rocket")
        {
            level = 1;
        }

        return level;
    }


    /// <summary>
    /// Unlocks only once: any stored level key stops it. Because rocket already reads level 1
    /// without a key, it stops here after being recorded as last unlocked. Otherwise the unlock is
    /// tracked, announced and stored as level 1, and a reload is forced so the locked flag updates.
    /// The key must exist in TalbeniaCollection or the indexer throws.
    /// </summary>
    public void unlockTalbenia(string talbeniaKey)
    {
        if (talbeniaKey == null)
        {
            return;
        }

        if (PlayerPrefs.HasKey("qooblevel_" + talbeniaKey) == true)
        {
            return;
        }

        TalbeniaManager.lastUnlockedCharacter = talbeniaKey;

        if (this.characterLevel(talbeniaKey) > 0)
        {
            return;
        }

        AchievementManager.instance.trackStatic(talbeniaKey, 1);
        AchievementManager.instance.trackProgress("Unlock_Suits", 1);

        SocialManager.instance.startPushUnlock(TalbeniaManager.TalbeniaCollection[talbeniaKey].FBgraphObject);

        PlayerPrefs.SetInt("qooblevel_" + talbeniaKey, 1);

        this.flushServer();
    }

    /// <summary>
    /// keepCache is set as soon as the coroutine starts, not when it finishes, so calls made while
    /// loading don't start a second reload.
    /// </summary>
    public void loadFromServer()
    {
        if (TalbeniaManager.keepCache == true)
        {
            return;
        }

        TalbeniaManager.readyToPlay = false;

        this.StartCoroutine(this.reloadCharacters());

        TalbeniaManager.keepCache = true;


    }

    /// <summary>
    /// The JSON is fetched only while the dictionary doesn't exist yet: the file cache is tried
    /// first, then a web request. Later reloads reparse the JSON already held in charactersJSON.
    /// </summary>
    public IEnumerator reloadCharacters()
    {
        if (TalbeniaManager.TalbeniaCollection == null)
        {
            charactersJSON = APIManager.cacheFileCheck("characters");

            if (charactersJSON == null)
            {
                WWW request = new WWW("http://api.game-backend.example/characters/testing");

                yield return request;

                charactersJSON = APIManager.loadFromCachefile(request, "characters");
            }

            TalbeniaManager.TalbeniaCollection = new Dictionary<string, Talbenia>();
        }

        this.Upgradables = new ArrayList();

        // Fields are read by flat keys such as talbenia.key. A character already in the dictionary
        // is updated in place and keeps its instance.
        foreach (JSONNode noobChar in charactersJSON["data"].Childs)
        {
            string characterKey = (string)noobChar["talbenia.key"];
            
            Talbenia newTalbenia;

            if (TalbeniaManager.TalbeniaCollection.ContainsKey(characterKey))
            {
                newTalbenia = TalbeniaManager.TalbeniaCollection[characterKey];
            }
            else
            {
                newTalbenia = new Talbenia();
                TalbeniaManager.TalbeniaCollection.Add(characterKey, newTalbenia);
            }

            newTalbenia.upgradable = this.Upgradables.Contains(characterKey);

            newTalbenia.Name = noobChar["talbenia.name"].Value;

            newTalbenia.CharacterKey = characterKey;
            newTalbenia.locked = this.characterLevel(characterKey) == 0;

            // When several art packs share the name, the last match wins.
            foreach (TalbeniaStatesContainer stateContainer in talbeniaTextures)
            {
                if (stateContainer.name == noobChar["talbenia.artpack"].Value)
                {
                    newTalbenia.artContainer = stateContainer;
                    newTalbenia.renderstateName = "idle";
                    newTalbenia.currentRenderState = newTalbenia.artContainer.idle;
                }
            }
            if (newTalbenia.artContainer == null)
            {
                Debug.LogWarning("Could not find artpack for " + noobChar["talbenia.artpack"].Value);
            }
            
            // Locked characters lose the level-one suffix from their display name.
            if (this.characterLevel(noobChar["talbenia.key"]) == 0)
            {
                newTalbenia.locked = true;
                newTalbenia.Name = newTalbenia.Name.Replace(" lvl 1", string.Empty);
                newTalbenia.Name = newTalbenia.Name.Replace(" : 1", string.Empty);
                newTalbenia.abilityKey = "unknown";
            }

            // Without a matching art pack, falls back to the class pack and shows its locked
            // state; other classes keep no art pack, which a hire refuses.
            if (newTalbenia.artContainer == null)
            {
                switch (noobChar["talbenia.characterClass"].Value)
                {
                    case "alp": newTalbenia.artContainer = talbeniaTextures[0]; break;
                    case "prim": newTalbenia.artContainer = talbeniaTextures[2]; break;
                    case "clock": newTalbenia.artContainer = talbeniaTextures[3]; break;
                    case "bin": newTalbenia.artContainer = talbeniaTextures[4]; break;
                }

                if (newTalbenia.artContainer != null) newTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[newTalbenia.CharacterKey].artContainer.locked;
            }
            
            newTalbenia.loveColor = CubeManager.stringToColor(noobChar["talbenia.primcol"].Value.ToLower());

            newTalbenia.deployScore = noobChar["abil.effects[0].val.x"].AsInt;

            newTalbenia.abilityKey = noobChar["abil.effects[1].type"].Value;
            newTalbenia.abilityStrength = noobChar["abil.effects[1].val.x"].AsFloat;

            newTalbenia.abilityDuration = noobChar["abil.effects[1].val.y"].AsFloat;

            newTalbenia.FBgraphObject = noobChar["FBgraphObject"].Value;
            newTalbenia.talbeniaClass = noobChar["talbenia.characterClass"].Value;

            // teamOrder is TalbeniaComparer's second sort key. bin characters are also marked
            // robotic, which puts them in slot 3 and keeps Charge from charging them.
            switch (noobChar["talbenia.characterClass"].Value)
            {
                case "alp": newTalbenia.teamOrder = 1; break;
                case "prim": newTalbenia.teamOrder = 2; break;
                case "clock": newTalbenia.teamOrder = 3; break;
                case "bin":
                    newTalbenia.teamOrder = 4;
                    newTalbenia.isRobotic = true;
                    break;
            }

            newTalbenia.evolutionSeconds = 160;

            newTalbenia.pointsPerSparecharge = noobChar["talbenia.bonuscharge"].AsInt;

            // A zero duration means the ability is spent by charges rather than running for a
            // time.
            newTalbenia.usesCharges = newTalbenia.abilityDuration == 0f;

            newTalbenia.chargePerBlock = noobChar["abil.listeners[0].value"].AsFloat;
            newTalbenia.chargeCap_base = noobChar["talbenia.max"].AsFloat;

            // A missing or zero cap falls back to 100.
            if (newTalbenia.chargeCap_base == 0f)
            {
                newTalbenia.chargeCap_base = 100f;
            }

            newTalbenia.chargeCap = newTalbenia.chargeCap_base;

            newTalbenia.regularResearchCoinCost = noobChar["upgrades[0].currency.amount"].AsInt;

            newTalbenia.rushResearchGemCost = noobChar["upgrades[0].skipCost.amount"].AsInt;
            newTalbenia.rushResearchCurrency = (string)noobChar["upgrades[0].skipCost.currency"];

            TalbeniaManager.TalbeniaCollection[characterKey] = newTalbenia;
        }

        foreach (Talbenia talbenia in TalbeniaManager.TalbeniaCollection.Values)
        {
            talbenia.upgradable = this.Upgradables.Contains(talbenia.CharacterKey);            
        }

        readyToPlay = true;
        
        

        // When its podiums exist, the handler rebuilds its market and empties its hire slots here,
        // so earlier hires are dropped.
        if (TalbeniaHandler.mainHandler != null)
        {
            TalbeniaHandler.mainHandler.updateFromManager();
        }

        if (MenuManager.mainMenuManager != null)
        {
            if (MenuManager.mainMenuManager.menuState == (int)MenuManager.States.TalbeniaCore || MenuManager.mainMenuManager.menuState == (int)MenuManager.States.CharacterInspection)
            {
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.TalbeniaCore, "Screen - Core");
            }
        }

        // Tracks the highest stored level across all characters: levels 0, 1 and 3 give 3. With no
        // characters, the previous value stays.
        List<int> charLevels = new List<int>();
        foreach (KeyValuePair<string, Talbenia> pair in TalbeniaCollection)
        {
            charLevels.Add(characterLevel(pair.Key));
        }

        if (charLevels.Count > 0)
        {
            charLevels.Sort();
            highestCharacterLevel = charLevels[charLevels.Count - 1];
        }
    }

    public int highestCharacterLevel;
}
