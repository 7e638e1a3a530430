/*
 * Drives the in-game HUD: score and chip-coin labels, star fill, the second-goal icon and meter,
 * the nearest friend's score, Everyplay recording and the cube twist button. OnEnable resets the
 * HUD for the active level and picks the goal icon, and SetClockCounter later shows either turns
 * or time. Update recomputes stars and goal progress from Logic.mainLogic and
 * LevelManager.activeLevel, and GameModeManager also calls it directly. The static instance,
 * cached panels and goal fields share HUD state with GameModeManager and GameTimer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using Random = UnityEngine.Random;

public class HudCommander : MonoBehaviour, ILocalizable {
    /// <summary>
    /// Targets for HighlighElement; each value maps to one widget, except HE_STARS, which covers
    /// all star sockets.
    /// </summary>
    public enum HudElement { HE_CLOCK, HE_PAUSE, HE_SECONGOAL, HE_STARS, HE_SCORE, HE_CHIPCOINS }

    public static HudCommander instance = null;

    public UILabel score;
    public UILabel coins;

    
    public GameObject friendScoreContainer;

    UILabel friendName;
    UILabel friendClosestScore;

    FBPlayerFace friendFace;

    public GameObject secondGoalField;
    public UILabel secondGoalMeter;

    public UITexture[] stars;
    public UITexture[] star_sockets;

    public UITexture pauseUiTex;
    public UITexture scoreUiTex;
    public UITexture chipCoinUiTex;

    public GameObject cryptoHUDGameObject;
    public GameObject cryptoHUDBackgroundGameObject;

    /// <summary>
    /// Icon scale and color captured in Awake; ResetScoreIcon and ResetChipCoinIcon restore them.
    /// </summary>
    static Vector3 scoreUiTexScale = Vector3.one;
    static Vector3 chipCoinUiTexScale = Vector3.one;
    static Color scoreUiTexColor = Color.white;
    static Color chipCoinUiTexColor = Color.white;

    List<FriendScoreEntry> friendScores;
    int friendScoreIndex;
    bool highest = false;

    /// <summary>
    /// Goal icon, meter text and completion flag published for other classes; Update copies the
    /// meter text into currentLevelGoalText at the end of each full pass.
    /// </summary>
    public static Texture currentLevelGoalImage = null;
    public static string currentLevelGoalText = string.Empty;
    public static bool currentLevelGoalCompleted = false;

    /// <summary>
    /// Indexed by fixed positions: 3 and 1 are the score-only and done icons in
    /// UpdateGoalVisualsOnSecondDone, and the rest are chosen per goal type in OnEnable.
    /// </summary>
    public Texture[] levelGoalIcons;

    public UILabel scoreStringLabel, timeStringLabel, turnsStringLabel;

    public GameObject timeGraphicsContainer, turnsGraphicsContainer;

    public static GameObject topleftPanel, toprightPanel, topleftPanelBG,toprightPanelBG,twistButton;


    /// <summary>
    /// Explicit interface implementation, so this method is reached only through an ILocalizable
    /// reference.
    /// </summary>
    void ILocalizable.SetStrings()
    {
        scoreStringLabel.text = LocalizationManager.GetFromKey("HUD_SCORE");
        timeStringLabel.text = LocalizationManager.GetFromKey("HUD_TIME");
        turnsStringLabel.text = LocalizationManager.GetFromKey("HUD_MOVES");
    }

    void Awake()
    {
        instance = this;

        //try to cache some hud stuff for quicker access
        if (topleftPanel == null)
        {
            topleftPanel = transform.FindChild("TopLeftPanel").gameObject;
            toprightPanel = transform.FindChild("TopRightPanel").gameObject;

            topleftPanelBG = transform.FindChild("LeftpanelBG").gameObject;
            toprightPanelBG = transform.FindChild("RightpanelBG").gameObject;

            twistButton = transform.FindChild("TwistBackgroundTexture").gameObject;
        }

        //lets get those widgets from the friend scoring panel
        friendName = friendScoreContainer.transform.FindChild("FriendScore/FriendScoreLabel").GetComponent<UILabel>();
        friendClosestScore = friendScoreContainer.transform.FindChild("FriendScore/Friend").GetComponent<UILabel>();
        friendFace = friendScoreContainer.transform.FindChild("FriendImage").GetComponent<FBPlayerFace>();

        // Captured here so the reset methods can restore the authored scale and color.
        scoreUiTexScale = scoreUiTex.transform.localScale;
        chipCoinUiTexScale = chipCoinUiTex.transform.localScale;
        scoreUiTexColor = scoreUiTex.color;
        chipCoinUiTexColor = chipCoinUiTex.color;
    }

    /// <summary>
    /// Recording starts only once the face cam session has started, through the
    /// FaceCamSessionStarted event.
    /// </summary>
    void FaceCamToggle() { Everyplay.StartRecording(); }
    void OnDisable()
    {
        Everyplay.FaceCamSessionStarted-=FaceCamToggle;
        // Ends the face cam session and recording only when recording is supported and enabled in
        // settings, matching the check in OnEnable.
        if (Everyplay.IsRecordingSupported () && SettingsViewController.everyplayOn) {
            Everyplay.FaceCamStopSession();
            Everyplay.StopRecording();
        }
    }

    void OnEnable () {
        // Without global stats or an active level, the method returns before any reset and leaves
        // the HUD's previous values in place.
        if(Statistics.globalStats==null) 
        {
            return;
        }
        if(LevelManager.activeLevel==null) {
            return;
        }
        if(topleftPanel==null) {

            topleftPanel = transform.FindChild("TopLeftPanel").gameObject;
            toprightPanel =  transform.FindChild("TopRightPanel").gameObject;
        }
        // Any running session and recording are stopped before a new one begins; a non-zero
        // FacecamToggle preference defers StartRecording to FaceCamToggle.
        if(Everyplay.IsRecordingSupported()&&SettingsViewController.everyplayOn) {
            Everyplay.FaceCamStopSession();
            Everyplay.StopRecording();

            if(PlayerPrefs.GetInt("FacecamToggle")!=0) {
                Everyplay.FaceCamStartSession();
                // The handler is added on every enable and removed on disable.
                Everyplay.FaceCamSessionStarted+=FaceCamToggle;
            } else {
                Everyplay.StartRecording();
            }
        }
        pauseUiTex.gameObject.SetActive (true);

        ResetChipCoinIcon();
        ResetScoreIcon();

        coins.text = "0";
        friendClosestScore.text = "0";
        friendName.text = "friend";
        foreach (UITexture star in stars)
        {
            star.fillAmount = 0.0f;
        }
        highest = false;

        // Friends are sorted by ascending score, and the first one above the player becomes the
        // target. Example: friends at 100, 300 and 500 with a player score of 250 give index 1,
        // the 300 friend. A player score of 600 leaves the index at Count and shows the player as
        // highest.
        friendScores = LevelManager.activeLevel.friendScores.OrderBy(friend => friend.score).ToList();
              
        if (friendScores.Count > 0)
        {
            friendScoreContainer.animation.Play("friend_window_anim");

            friendScoreIndex = friendScores.Count;
            for (int i = 0; i < friendScores.Count; i++)
            {
                if (friendScores[i].score > Logic.mainLogic.score)
                {
                    friendScoreIndex = i;
                    break;
                }
            }

            if (friendScores.Count > friendScoreIndex)
            {
                friendName.text = friendScores[friendScoreIndex].friendname;
                friendClosestScore.text = "" + friendScores [friendScoreIndex].score;
                friendFace.forceID(friendScores[friendScoreIndex].fbid);
            }
            else
            {
                highest = true;
                friendName.text = "YOU!";
                friendClosestScore.text = "HIGHEST!";
                friendFace.forceID(SocialManager.playerFBid);
            }
        }

        // Index 3 is the default icon when no later goal check applies. Each matching check below
        // overwrites the previous one, so the last match wins; a level with both a pop amount and
        // cryptoglyphs shows the cryptoglyph icon.
        currentLevelGoalImage = levelGoalIcons[3];
        // A zero score goal is replaced with 100 on the level data itself, which keeps the
        // percentage divisions here and in Update from dividing by zero.
        if (LevelManager.activeLevel.completionScoreGoal == 0) LevelManager.activeLevel.completionScoreGoal = 100;
        // Score 250 with goal 100 shows "250 %".
        secondGoalMeter.text = Mathf.FloorToInt(Logic.mainLogic.score * 100f / LevelManager.activeLevel.completionScoreGoal).ToString() + " %";

        if (LevelManager.activeLevel.secondGoalPopAmount != 0)
        {
            secondGoalField.SetActive(true);
            currentLevelGoalImage = levelGoalIcons[11];
            // Colors not listed keep icon 11, set just above.
            switch (LevelManager.activeLevel.secondGoalPopColor)
            {
                case CrushColors.Orange:
                    currentLevelGoalImage = levelGoalIcons[0];
                    break;
                case CrushColors.Blue:
                    currentLevelGoalImage = levelGoalIcons[9];
                    break;
                case CrushColors.Green:
                    currentLevelGoalImage = levelGoalIcons[10];
                    break;
                case CrushColors.Random:
                    currentLevelGoalImage = levelGoalIcons[11];
                    break;
                case CrushColors.Yellow:
                    currentLevelGoalImage = levelGoalIcons[12];
                    break;
                case CrushColors.Red:
                    currentLevelGoalImage = levelGoalIcons[13];
                    break;
                case CrushColors.Purple:
                    currentLevelGoalImage = levelGoalIcons[14];
                    break;
                case CrushColors.Gray:
                    currentLevelGoalImage = levelGoalIcons[15];
                    break;
            }
        }

        if (LevelManager.activeLevel.levelMode == LevelModes.UseChar)
        {
            secondGoalField.SetActive(true);
            // Unknown activation keys keep whichever icon was set before this switch.
            switch (LevelManager.activeLevel.secondGoalActivation)
            {
                case "00_E_ORANGE":
                    currentLevelGoalImage = levelGoalIcons[4];
                    break;
                case "01_PRIMER_BLUE":
                    currentLevelGoalImage = levelGoalIcons[6];
                    break;

                case "03_OC_GREEN":
                    currentLevelGoalImage = levelGoalIcons[5];
                    break;
                case "BOT_BLOCKPOP":
                    currentLevelGoalImage = levelGoalIcons[7];
                    break;
                case "BOT_WILDCARD":
                    currentLevelGoalImage = levelGoalIcons[7];
                    break;
                case "any":
                    currentLevelGoalImage = levelGoalIcons[16];
                    break;
            }
        }

        if (LevelManager.activeLevel.levelMode == LevelModes.Coingain)
        {
            secondGoalField.SetActive(true);
            currentLevelGoalImage = levelGoalIcons[8];
        }
        if (LevelManager.activeLevel.secondGoalCryptoglyphs != 0)
        {
            secondGoalField.SetActive(true);
            currentLevelGoalImage = levelGoalIcons[2];
        }

        if (LevelManager.activeLevel.levelMode == LevelModes.Bug)
        {
            secondGoalField.SetActive(true);
            currentLevelGoalImage = levelGoalIcons[17];
        }

        secondGoalField.transform.Find("GoalImage").GetComponent<UITexture>().mainTexture = currentLevelGoalImage;

        currentLevelGoalCompleted = false;

        // Timer, turns, second-goal and score widgets all start hidden; SetClockCounter shows the
        // limit display for the level.
        timeGraphicsContainer.SetActive(false);
        turnsGraphicsContainer.SetActive(false);

        GameTimer.mainTimer.timerLabel.gameObject.SetActive(false);
        secondGoalField.SetActive(false);
        score.transform.parent.gameObject.SetActive(false);

    }

    /// <summary>
    /// Turn-based levels show only the turns display; other levels show the time display and load
    /// the level's time limit into the timer before preparing it.
    /// </summary>
    public void SetClockCounter()
    {
        if (LevelManager.activeLevel.levelLimit == LevelLimits.Turnbased)
        {
            turnsGraphicsContainer.SetActive(true);
        }
        else
        {
            timeGraphicsContainer.SetActive(true);
            GameTimer.mainTimer.timeTotal = LevelManager.activeLevel.timeLimit;
            GameTimer.mainTimer.prepareTimer();
        }

        GameTimer.mainTimer.timerLabel.gameObject.SetActive(true);
    }

    public void Update()
    {

        // Returns before touching any label until the game logic exists, since every value below
        // comes from Logic.mainLogic.
        if (Logic.mainLogic == null) return;

        score.text = Mathf.FloorToInt(Logic.mainLogic.runningScoreFloat).ToString();
        coins.text = "" +Logic.mainLogic.lastLevelChipCoinsCollected;

        // starsnum is both the index of the star being filled and the number of stars already
        // full; 3 means all three are full. Example: goal 1000, two-star 2000, three-star 3000 and
        // score 1500 give starsnum 1 and fill (1500-1000)/(2000-1000) = 0.5 on stars[1].
        int starsnum=3;
        float starFil = 0.0f;
        if (Logic.mainLogic.score <= LevelManager.activeLevel.completionScoreGoal)
        {
            starFil = (float)Logic.mainLogic.score / (float)LevelManager.activeLevel.completionScoreGoal;
            starsnum = 0;
        }
        else if (Logic.mainLogic.score <= LevelManager.activeLevel.completionScoreTwoStar)
        {
            starFil = (float)(Logic.mainLogic.score - LevelManager.activeLevel.completionScoreGoal) / (float)(LevelManager.activeLevel.completionScoreTwoStar - LevelManager.activeLevel.completionScoreGoal);
            starsnum = 1;
        }
        else if (Logic.mainLogic.score <= LevelManager.activeLevel.completionScoreThreeStar)
        {
            starFil = (float)(Logic.mainLogic.score - LevelManager.activeLevel.completionScoreTwoStar) / (float)(LevelManager.activeLevel.completionScoreThreeStar - LevelManager.activeLevel.completionScoreTwoStar);
            starsnum = 2;
        }

        // With starsnum 3, no star is partial, and the loop below fills all three.
        if (starsnum != 3)
        {
            if (starFil != stars[starsnum].fillAmount)
            {
                stars[starsnum].fillAmount = starFil;
            }
        }

        // Stars before the one being filled are forced to full, which also covers a score that
        // jumps more than one tier in a single call.
        for (int i = 1; i <= starsnum; i++)
        {
            if(stars[i-1].fillAmount!=1.0f){
                stars[i-1].fillAmount=1.0f;
            }
        }

        // Tutorials that disable goal detection skip all goal handling but still get score and
        // star updates.
        if (TutorialManager.ignoreGoaldetection) return;

        // Once the goal is completed, every later call re-notifies the timer and returns before
        // the meter is rewritten, so the done text stays.
        if(currentLevelGoalCompleted) {
            GameTimer.mainTimer.SecondGoalCompleted();
            return;
        }

        // Uses runningScoreFloat rather than score; a running score of 750 against a 1000 goal
        // shows 75 %.
        secondGoalMeter.text = Mathf.FloorToInt((Logic.mainLogic.runningScoreFloat / (LevelManager.activeLevel.completionScoreGoal*1.0f))*100.0f) + " %";

        MapNode node = LevelManager.activeLevel;

        // A level with no second goal of any kind is treated as done at once, leaving only the
        // score goal.
        if (node.secondGoalActivation == null && LevelManager.activeLevel.secondGoalActivationCount == 0 && node.secondGoalPopAmount == 0 && node.secondGoalCryptoglyphs == 0 && node.secondGoalCoinsAmount == 0 && node.secondGoalBugsToHunt == 0)
        {
            UpdateGoalVisualsOnSecondDone();
        }

        // The mode checks run in order and each may rewrite the meter; the pop-amount check comes
        // last, so its text wins.
        if (node.levelMode == LevelModes.Coingain)
        {
            secondGoalMeter.text = Logic.mainLogic.lastLevelChipCoinsCollected + "/" + LevelManager.activeLevel.secondGoalCoinsAmount;

            if (Logic.mainLogic.lastLevelChipCoinsCollected >= LevelManager.activeLevel.secondGoalCoinsAmount)
            {
                UpdateGoalVisualsOnSecondDone();
            }
        }

        if (node.levelMode == LevelModes.UseChar)
        {
            // UseChar, Crypto, Bug and pop-amount goals all count Logic.targetPopped against their
            // own target.
            secondGoalMeter.text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalActivationCount;

            if (Logic.targetPopped >= LevelManager.activeLevel.secondGoalActivationCount)
            {
                UpdateGoalVisualsOnSecondDone();
            }
        }
        if (node.levelMode == LevelModes.Crypto)
        {
            secondGoalMeter.text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalCryptoglyphs;

            if (Logic.targetPopped >= LevelManager.activeLevel.secondGoalCryptoglyphs)
            {
                UpdateGoalVisualsOnSecondDone();
                // Completing the crypto goal also turns off the crypto display.
                if (NGUIManager.instance != null) NGUIManager.instance.toggleCryptomode(false);
            }
        }
        if (node.levelMode == LevelModes.Bug)
        {
            secondGoalMeter.text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalBugsToHunt;

            if (Logic.targetPopped >= LevelManager.activeLevel.secondGoalBugsToHunt)
            {
                UpdateGoalVisualsOnSecondDone();
            }
        }

        if (LevelManager.activeLevel.secondGoalPopAmount != 0)
        {
            secondGoalMeter.text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalPopAmount;

            if (Logic.targetPopped >= LevelManager.activeLevel.secondGoalPopAmount)
            {
                UpdateGoalVisualsOnSecondDone();
            }
        }

        currentLevelGoalText = secondGoalMeter.text;
    }

    void UpdateGoalVisualsOnSecondDone()
    {
        // If the second goal is done but the score goal is not yet reached, the meter shows the
        // score target with icon 3. Once both are met, it shows the localized done text with icon
        // 1.
        if (Logic.mainLogic.score < LevelManager.activeLevel.completionScoreGoal)
        {
            secondGoalMeter.text = LevelManager.activeLevel.completionScoreGoal.ToString();
            secondGoalField.transform.Find("GoalImage").GetComponent<UITexture>().mainTexture = levelGoalIcons[3];
        }
        else
        {
            secondGoalMeter.text = LocalizationManager.GetFromKey("GOAL_DONE");
            secondGoalField.transform.Find("GoalImage").GetComponent<UITexture>().mainTexture = levelGoalIcons[1];
        }

        // Setting this makes later Update calls take the early return above.
        currentLevelGoalCompleted = true;

        GameTimer.mainTimer.SecondGoalCompleted();
    }

    /// <summary>
    /// The defaults darken to 0.9 alpha and grow to 1.3 times the scale, pulsing at frequency 3 for
    /// one second.
    /// </summary>
    public void HighlighElement(HudCommander.HudElement element, float opacityAmount = 0.1f, float scaleAmount = 0.3f, float time = 1.0f, float freq = 3.0f)
    {
        UIBasicSprite spriteElement = null;

        switch ( element )
        {
            case HudCommander.HudElement.HE_CLOCK:
                spriteElement = GetComponent<GameTimer>().slicedClock;
                StartCoroutine(HighlightTwin(spriteElement, opacityAmount, scaleAmount, time, freq));
                break;

            case HudCommander.HudElement.HE_STARS:
                // Each star socket runs its own coroutine, so all sockets pulse together.
                foreach (UITexture star in star_sockets)
                {
                    spriteElement = star;
                    StartCoroutine(HighlightTwin(spriteElement, opacityAmount, scaleAmount, time, freq));
                }
                break;

            case HudCommander.HudElement.HE_PAUSE:
                spriteElement = pauseUiTex;
                StartCoroutine(HighlightTwin(spriteElement, opacityAmount, scaleAmount, time, freq));
                break;

            case HudCommander.HudElement.HE_SECONGOAL:
                spriteElement = secondGoalField.transform.Find("GoalImage").GetComponent<UITexture>();
                StartCoroutine(HighlightTwin(spriteElement, opacityAmount, scaleAmount, time, freq));
                break;

            case HudCommander.HudElement.HE_SCORE:
                spriteElement = scoreUiTex;
                StartCoroutine(HighlightTwin(spriteElement, opacityAmount, scaleAmount, time, freq));
                break;

            case HudCommander.HudElement.HE_CHIPCOINS:
                spriteElement = chipCoinUiTex;
                StartCoroutine(HighlightTwin(spriteElement, opacityAmount, scaleAmount, time, freq));
                break;
        }
    }

    IEnumerator HighlightTwin(UIBasicSprite spriteElement, float opacityAmount, float scaleAmount, float time, float freq )
    {
        float t = 0.0f;
        // The darkening target is white with reduced alpha, so any tint on the sprite fades toward
        // white as it dims.
        Color defaultColor = spriteElement.color;
        Color darkenColor = new Color(1.0f, 1.0f, 1.0f, 1.0f - opacityAmount);
        Vector3 defaultScale = spriteElement.transform.localScale;
        Vector3 extremScale = defaultScale + defaultScale * scaleAmount;

        while (t < time)
        {
            // PingPong folds t*freq into a 0 to 1 to 0 wave. With freq 3 and time 1, the argument
            // runs to 3, giving one and a half swings out and back before the reset below.
            spriteElement.color = Color.Lerp(defaultColor, darkenColor, Mathf.PingPong(t * freq, 1.0f));
            spriteElement.transform.localScale = Vector3.Lerp(defaultScale, extremScale, Mathf.PingPong(t * freq, 1.0f));
            t += Time.deltaTime;

            yield return null;
        }

        // Restores the captured color and scale, because the last frame leaves the sprite partly
        // darkened and scaled.
        spriteElement.color = defaultColor;
        spriteElement.transform.localScale = defaultScale;
    }

    public static void ResetScoreIcon()
    {
        // Does nothing if no HUD has woken yet or the icon is unassigned.
        if (instance != null && instance.scoreUiTex != null)
        {
            instance.scoreUiTex.transform.localScale = scoreUiTexScale;
            instance.scoreUiTex.color = scoreUiTexColor;
        }
    }

    public static void ResetChipCoinIcon()
    {
        if (instance != null && instance.chipCoinUiTex != null)
        {
            instance.chipCoinUiTex.transform.localScale = chipCoinUiTexScale;
            instance.chipCoinUiTex.color = chipCoinUiTexColor;
        }
    }

    /// <summary>
    /// Rotation time left over from a running twist, carried into the next one.
    /// </summary>
    float twistTimeLeft = 0;

    public void TwistCubeButtonHandler()
    {
        // Stopping by name works because the coroutine is also started by name. The restart adds
        // any unfinished time, so a tap with 0.1 s left runs for 0.32 s.
        StopCoroutine("TwistDampingEffect");

        GameModeManager.twistsUsed ++;

        AudioSystem.PlayByKey("ccb_ingame_RotateCube_Start", false, false);
        
        StartCoroutine("TwistDampingEffect", 0.22f + twistTimeLeft);
    }

    IEnumerator TwistDampingEffect(float time)
    {
        float timer = 0.0f;

        while(timer < time)
        {
            // Rotates by 50 per second scaled by frame time and records the remaining time each
            // frame in case of a restart.
            Rotator.mainRotator.RollAroundCurentSide(50.0f * Time.deltaTime);
            timer += Time.deltaTime;
            twistTimeLeft = time - timer;

            yield return null;
        }

        // Snapping starts only after an uninterrupted run; a restarted twist stops this coroutine
        // before it gets here.
        twistTimeLeft = 0.0f;
        Rotator.mainRotator.StartSnapping();
    }

    public void pauseMenu()
    {
        // Opens the pause screen by its screen name through NGUIManager.
        NGUIManager.instance.loadScreen("Screen - Pause");
    }
}
