/*
 * Runs the level countdown, or shows the turns left in turn-limited levels, and plays the
 * end-of-level sequence that turns leftover time or turns into coins and score. UpdateTimer
 * subtracts Time.deltaTime, so it is meant to run per frame; it redraws the clock, holds still
 * during a tutorial stop, outside play or while the clock-freeze stat is set, and sounds alerts
 * over the last five seconds. Running out and winning both end in CheckWinningCondition, which
 * finishes the level after a delay or opens the about-to-lose screen. mainTimer points to the
 * instance enabled most recently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTimer : MonoBehaviour
{
    public UISprite   slicedClock;
    public UILabel    timerLabel;

    [HideInInspector]
    public float      timeLeft = 360f;
    [HideInInspector]
    public float      timeTotal = 60f;

    /// <summary>
    /// One flag per alert so each tone sounds once per countdown; prepareTimer clears them all.
    /// </summary>
    private bool      warning1SecsPlayed;
    private bool      warning2SecsPlayed;
    private bool      warning3SecsPlayed;
    private bool      warning4SecsPlayed;
    private bool      warning5SecsPlayed;
    private bool      timeUpPlayed;
    /// <summary>
    /// Holds the countdown only while a tutorial index of 0 or more is set.
    /// </summary>
    public  static bool stopTimer;
    /// <summary>
    /// Set while the clock-freeze stat is nonzero, so the first unfrozen update turns bonus mode
    /// off exactly once.
    /// </summary>
    bool              kaiBonusOn = false;
    private bool      debugFlag;

    public static GameTimer mainTimer = null;
    void OnEnable()
    {
        mainTimer = this;
    }

    public void prepareTimer()
    {
        this.timeLeft = this.timeTotal;
        this.warning5SecsPlayed = 
        this.warning4SecsPlayed = 
        this.warning3SecsPlayed = 
        this.warning2SecsPlayed =
        this.warning1SecsPlayed =
        this.timeUpPlayed       = false;
    }

    void OnLevelWasLoaded(int level)
    {
        this.prepareTimer();        
    }

    public void UpdateTimer()
    {
        if (GameModeManager.node == null) return;

        // Turn-limited levels show the turn count and skip drawing and counting the clock.
        if (GameModeManager.node.levelLimit == LevelLimits.Turnbased)
        {
            this.timerLabel.text = "" + GameModeManager.turnsLeft;
            return;
        }

        // Drawn before the hold checks, so the clock still shows its value while frozen or paused.
        this.UpdateRenderer();

        if (TutorialManager.currentTutorial >= 0 && stopTimer)
            return;

        if (!GameStateManager.IsPlaying) return;

        if (TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, "clockfreeze") != 0f)
        {
            kaiBonusOn = true;
            return;
        }

        if (kaiBonusOn) { kaiBonusOn = false; KaiBonusModeHandler.SetKaiBonusMode(false); }

        if (this.timeLeft > 0f)
        {
            // Counting stops once timeLeft is at or below 0, so its last value can be slightly
            // negative.
            this.timeLeft -= Time.deltaTime;
            this.TimeWarningSounds();
        }
    }

    public void UpdateRenderer()
    {
        // Fill runs from 1 down to 0; the label truncates, so 4.7 seconds shows 4.
        this.slicedClock.fillAmount = this.timeLeft / this.timeTotal;
        this.timerLabel.text        = "" + (int)this.timeLeft;
    }

    /// <summary>
    /// Each threshold fires once as time falls below it; a large frame delta can cross several in
    /// one call and play them together. At zero, bonus mode ends and the win check runs.
    /// </summary>
    public void TimeWarningSounds()
    {
        if(timeLeft < 5 && !this.warning5SecsPlayed)
        {
            this.warning5SecsPlayed = true;
            AudioSystem.PlayByKey("ccb_ui_AlertTone");
        }
        if (timeLeft < 4 && !this.warning4SecsPlayed)
        {
            this.warning4SecsPlayed = true;
            AudioSystem.PlayByKey("ccb_ui_AlertTone");
        }
        if (timeLeft < 3 && !this.warning3SecsPlayed)
        {
            this.warning3SecsPlayed = true;
            AudioSystem.PlayByKey("ccb_ui_AlertTone");
        }
        if (timeLeft < 2 && !this.warning2SecsPlayed)
        {
            this.warning2SecsPlayed = true;
            AudioSystem.PlayByKey("ccb_ui_AlertTone");
        }
        if (timeLeft < 1 && !this.warning1SecsPlayed)
        {
            this.warning1SecsPlayed = true;
            AudioSystem.PlayByKey("ccb_ui_AlertTone");
        }
        if (timeLeft <= 0 && !this.timeUpPlayed)
        {
            this.timeUpPlayed       = true;
            KaiBonusModeHandler.SetKaiBonusMode(false);
            this.CheckWinningCondition();
        }
    }

    public IEnumerator PopEachCubesWithDelay(List<Cube> cubes, int timeBonus, float delay)
    {
        // Pops at most as many cubes as the bonus allows; 20 cubes with a bonus of 7 pops cubes 0
        // to 6.
        timeBonus = Mathf.Min(cubes.Count, timeBonus);
        
        HudCommander.ResetChipCoinIcon();
        HudCommander.instance.HighlighElement(HudCommander.HudElement.HE_CHIPCOINS, .3f, .3f, cubes.Count * delay, 3);

        for(int i = 0; i < timeBonus; i++)
        {
            yield return new WaitForSeconds(delay);
            cubes[i].pop(cubes[i].front);
            ScoreFlash.Instance.PushWorld(cubes[i].cubeObject.transform.position, Vector2.zero, "+1");
        }
    }
    
    /// <summary>
    /// For each bonus unit one cube gives coins, a charge effect flies toward the clock and one
    /// second or turn is removed from the display, so the counter visibly drains. The gem shader's
    /// maximumLOD is 0 for three frames, then set to 100.
    /// </summary>
    public IEnumerator ConvertCubesToChipCoins(List<Cube> cubes, int timeBonus, float delay)
    {
        timeBonus = Mathf.Min(cubes.Count, timeBonus);

        int    defaultShaderLOD = Shader.globalMaximumLOD;
        ArrayList frontCubes = CubeManager.GetFrontCubeSide(Rotator.mainRotator.StickySide);
        Cube cube = (Cube)frontCubes[0];
        Shader gemShader    = Shader.Find("Custom/GemmedCube");

        HudCommander.instance.HighlighElement(HudCommander.HudElement.HE_CLOCK, .3f, .3f, timeBonus * delay, 3);

        Camera hudCamera = FindObjectOfType<UICamera>().camera;

        Vector3 clockScreenPos = hudCamera.WorldToScreenPoint(GameTimer.mainTimer.slicedClock.transform.position);

        for (int i = 0; i < timeBonus; i++)
        {
            yield return new WaitForSeconds(delay);
            AudioSystem.PlayByKey("ccb_char_any_FullSoNoCharge");
            cubes[i].addCoins();
            Cube.CreateChargeEffect(clockScreenPos.x, clockScreenPos.y, cubes[i].cubeObject.transform.position.x, cubes[i].cubeObject.transform.position.y, cubes[i].cubeObject.transform.position.z, 1.0f, 0.5f);

            if (GameModeManager.node.levelLimit == LevelLimits.Timelimit)
            {
                this.timeLeft--;
                this.UpdateRenderer();
            }
            else
            {
                GameModeManager.turnsLeft--;
                this.timerLabel.text = "" + GameModeManager.turnsLeft;
            }

            gemShader.maximumLOD = 0;
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            gemShader.maximumLOD = 100;
        }
    }

    public IEnumerator DrainLeftCharge()
    {
        int charsCounter = 1;

        HudCommander.ResetScoreIcon();
        HudCommander.instance.HighlighElement(HudCommander.HudElement.HE_SCORE, 0, 0.3f, 8, 3);

        // For each hired slot with progress above 0, starts a discharge whose callback scores the
        // leftover charge, then waits progress / 360 seconds before the next slot.
        for (int i = 0; i < TalbeniaHandler.talbeniaSlotHired.Length; i++)
        {
            if (TalbeniaHandler.talbeniaSlotHired[i] == null) continue;

            if (TalbeniaHandler.talbeniaSlotHired[i].prog > 0)
            {
                // The discharge callback runs after the loop may have moved on, so it reads its
                // own copy of the slot index.
                int slot = i;
                TalbeniaHandler.talbeniaSlotHired[i].Discharge(1, () =>
                {
                    Camera hudCamera       = FindObjectOfType<UICamera>().camera;
                    Vector3 textScreenPos  = hudCamera.WorldToScreenPoint(TalbeniaHandler.talbeniaSlotHired[slot].talbeniaPortrait.transform.position);
                    // Points are bonusChargeLeft times pointsPerSparecharge, truncated; a class
                    // whose chargeActivation entry is true gets them multiplied by the bonuspoints
                    // factor and floored again.
                    int sparechargePoints        = (int)(TalbeniaHandler.talbeniaSlotHired[slot].bonusChargeLeft * TalbeniaHandler.talbeniaSlotHired[slot].pointsPerSparecharge);

                    string talbeniaClassKey = TalbeniaHandler.talbeniaSlotHired[slot].talbeniaClass;
                    if(ChargeCharacter.chargeActivation.ContainsKey(talbeniaClassKey) && ChargeCharacter.chargeActivation[talbeniaClassKey])
                    {
                        sparechargePoints = Mathf.FloorToInt(sparechargePoints * CoreUpgrades.percentageMultiplier("bonuspoints"));
                    }

                    ScoreFlash.Instance.PushScreen(new Vector2(textScreenPos.x, textScreenPos.y + 100), sparechargePoints);
                    Logic.mainLogic.AddScore(0, TalbeniaHandler.talbeniaSlotHired[slot].loveColor, sparechargePoints);
                    TalbeniaHandler.talbeniaSlotHired[slot].powerActivationOver();
                });

                // Power is cleared and all cubes redraw right after the discharge starts, before
                // its callback runs.
                TalbeniaHandler.talbeniaSlotHired[i].powerActive = false;
                foreach (Cube cb in CubeManager.currentCubes)
                {
                    cb.innerCubeRenderer.UpdateGraphics(true);
                }

                yield return new WaitForSeconds(1 * TalbeniaHandler.talbeniaSlotHired[i].prog / 360);
                charsCounter++;
            }
        }
    }

    public IEnumerator PopInactiveCubes()
    {
        foreach (Cube cube in CubeManager.currentCubes)
        {
            // Only inactive cubes still being rendered are popped; the half-second wait lets those
            // pops play before the sequence continues.
            if (!cube.active && cube.cubeObject.renderer.enabled)
            {
                cube.popVisuals(30);
            }
        }
        yield return new WaitForSeconds(.5f);
    }

    public void SecondGoalCompleted()
    {
        if (TutorialManager.skipLevelfinisher) return;
        if (GameStateManager.isPaused()) return;
        MapNode currentNode = LevelManager.activeLevel;

        // Only a running score at or above the node's score goal starts the sequence; otherwise
        // nothing happens.
        bool scoreGoalReached = Logic.mainLogic.runningScoreFloat >= currentNode.completionScoreGoal;

        if (scoreGoalReached)
        {
            StartCoroutine(RunCoroutineSequence());
        }
    }

    /// <summary>
    /// Pauses the game, then in order shows the win banner, drains charge, pops inactive cubes,
    /// converts active cubes to coins, pops those cubes and pays out the remaining time or turns.
    /// extraBonus is read before conversion lowers time or turns, so the flashed amount is the full
    /// leftover.
    /// </summary>
    public IEnumerator RunCoroutineSequence()
    {

        HudCommander.instance.pauseUiTex.gameObject.SetActive(false);
        GameStateManager.Pause();

        int extraBonus = 0;
        if (GameModeManager.node.levelLimit == LevelLimits.Timelimit)
            extraBonus = (int)this.timeLeft;
        else
            extraBonus = GameModeManager.turnsLeft;

        for (int i = 0; i < TalbeniaHandler.talbeniaSlotHired.Length; i++)
        {
            if (TalbeniaHandler.talbeniaSlotHired[i] == null) continue;
            TalbeniaHandler.talbeniaSlotHired[i].chargeReadyArrow.uit.enabled = false;
        }

        AudioSystem.PlayByKey("ccb_ingame_WonIngame");
        yield return LevelGoalHint.ShowGoal(LocalizationManager.GetFromKey("OUTRO_YOU_WON"), false);

        yield return StartCoroutine(DrainLeftCharge());
        yield return StartCoroutine(PopInactiveCubes());

        int bonusCCFromTime = GameModeManager.node.levelLimit == LevelLimits.Timelimit ? (int)this.timeLeft : GameModeManager.turnsLeft;

        List<Cube>  activeCubes = new List<Cube>();
        foreach (Cube cube in CubeManager.currentCubes)
        {
            if (cube.active)
                activeCubes.Add(cube);
        }

        yield return StartCoroutine(ConvertCubesToChipCoins(activeCubes, bonusCCFromTime, .125f));

        Rotator.isCutsceneRotation = true;

        yield return StartCoroutine(PopEachCubesWithDelay(activeCubes, bonusCCFromTime, .125f));

        // What conversion left (more time or turns than active cubes) is paid as coins plus
        // pointsForChipcoins points each, then set to zero; 12 seconds with 8 active cubes leaves
        // 4 seconds here.
        if (GameModeManager.node.levelLimit == LevelLimits.Timelimit)
        {
            int secondsLeft = (int)this.timeLeft;
            if (secondsLeft > 0)
            {
                Statistics.globalStats.AddCoins(secondsLeft, false);
                Logic.mainLogic.score    += Economy.pointsForChipcoins * secondsLeft;
                this.timeLeft             = 0f;
                this.UpdateRenderer();
            }
        }
        else if (GameModeManager.turnsLeft > 0)
        {
            Statistics.globalStats.AddCoins(GameModeManager.turnsLeft, false);
            Logic.mainLogic.score += Economy.pointsForChipcoins * GameModeManager.turnsLeft;
            GameModeManager.turnsLeft = 0;
            this.timerLabel.text = "" + GameModeManager.turnsLeft;
        }

        if (extraBonus > 0)
            ScoreFlash.Push("+" + extraBonus + " chip coins!");

        this.CheckWinningCondition();
    }

    public void CheckWinningCondition()
    {
        // Winning needs the level goal flag and a final score at the goal; otherwise the fail
        // count rises and the about-to-lose screen opens.
        bool levelGoalCompleted = HudCommander.currentLevelGoalCompleted;

        if (levelGoalCompleted && Logic.mainLogic.score >= LevelManager.activeLevel.completionScoreGoal)
        {
            // FinishLevel is called by name through Invoke 2.5 seconds later, so its name has to
            // stay as written.
            this.Invoke("FinishLevel", 2.5f);
        }
        else
        {
            AboutToLooseView.levelFailCount++;
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Pause, "Screen - AboutToLoose");
        }
    }

    void FinishLevel()
    {
        Logic.mainLogic.gameOver(true);
    }
}
