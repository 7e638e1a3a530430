/*
 * Runs one level of play, from start to game over. Taps reported by the rotator are raycast to a
 * cube, its same-colored group on the current sticky side is highlighted, and the group is then
 * passed to the holder's TryMatch. AddScore adds points, with a quick-clear bonus when scoring
 * follows within two seconds of the previous score. UpdateGameLogic scales by Time.deltaTime to
 * tick cubes and to roll the displayed score toward the real one. NewGame resets holder, score and
 * timers, and gameOver writes stars, telemetry and lives before returning to the map, all through
 * the single instance kept in mainLogic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Where the game happens
 */
public class Logic : MonoBehaviour 
{
	public CubeRenderer cuberenderer;
	public int 		score;
	/// <summary>
	/// Displayed score, raised toward score by UpdateGameLogic and clamped so it never passes it;
	/// NewGame sets both to zero.
	/// </summary>
	public float	runningScoreFloat;
	public Camera	hudCam;
	public TalbeniaHandler   talbeniaHandler;
	/// <summary>
	/// Seconds during which UpdateGameLogic skips cube updates and the quick-clear clock; counted
	/// down by frame time and set to 1 by gameOver.
	/// </summary>
	public float   noPlayerControlTimer = 0f;
	
    public int ability_lasercutter;
    public Talbenia ability_lasercutter_talbenia;

	private int highScore;
    private int[] lastScores;
	private bool saveScores = false;

    public int lastLevelChipCoinsCollected = 0;

	public float timer;
    /// <summary>
    /// Seconds since the last AddScore, counted only while the player has control; below 2 it makes
    /// the next score a quick clear.
    /// </summary>
    private float scoreTimer;
    private bool firstComboDone;
    /// <summary>
    /// Grows by 0.25 with each quick clear in a row and drops back to zero after a gap of 2 seconds
    /// or more.
    /// </summary>
    private float quickClearMultiplier = 0f;
    private float quickClearPitcher = 0f;
    private float cubeRefreshTimer;
	
	public CubeHolder holder;
	
	private bool warning1SecsPlayed = false;
	private bool warning2SecsPlayed = false;
	private bool warning3SecsPlayed = false;
	private bool warning4SecsPlayed = false;
	private bool warning5SecsPlayed = false;
	private bool timeUpPlayed = false;
	
	public static int targetPopped;
	public static Logic mainLogic;	
	
	/// <summary>
	/// A non-null tapped cube blocks new highlights until DestroyHighlight consumes the group and
	/// clears both fields.
	/// </summary>
	private Cube highlightedComboCube;
	private ArrayList highlightedCombo;
	
	void Start () 
	{
		// Without the preloader the loading scene is opened instead, and this object neither
		// persists nor registers.
		if (PreloadManager.preloader == null)
		{
			Application.LoadLevel("LoadGame");
			return;
		}
		
		// Kept across scene loads because NewGame and gameOver switch between the Game and
		// WorldMap scenes while mainLogic must stay valid.
		DontDestroyOnLoad(gameObject);	
		
		Logic.mainLogic = this;	
		if(Rotator.mainRotator != null)
		{
			// Each tap goes to TapForCombo, which highlights the group and resolves it in the same
			// call.
			Rotator.mainRotator.onTapAt += TapForCombo;
		}		
	}
	
	public void TapForCombo(Vector3 position)
	{
		HighlightCombo(position);
		DestroyHighlightedCombo();
	}
	
	public void HighlightCombo(Vector3 position)
	{
		if(GameStateManager.isPaused())return;
		if(!Rotator.mainRotator.allowTopForCombo)return;
		if(highlightedComboCube != null)return;
		
        Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
        // Rays reach 20 units; the hit collider is compared with every current cube, and only an
        // active cube can start a group.
        if (Physics.Raycast(ray, out hit, 20))
		{
			foreach (Cube c in CubeManager.currentCubes)
            {
				if (hit.collider == c.cubeObject.collider)
				{
					if(c.active)
					{
						// The group comes from the grid of the side currently facing the player;
						// an empty group leaves nothing highlighted, so DestroyHighlight then does
						// nothing.
						int side = Rotator.mainRotator.StickySide;
						Cube[,] grid = CubeManager.GetCubegrid(side, false);
						highlightedCombo = c.adjacentColors(side,grid);
						if(highlightedCombo.Count > 0)
						{
							highlightedComboCube = c;
							foreach(Cube cube in highlightedCombo)
							{
								cube.EnableHighlight(side,true);
							}
						}
					}
				}	
            }
		}
	}
	
	public void DestroyHighlightedCombo()
	{
		DestroyHighlight();
	}
	
	private void DestroyHighlight()
	{
		if(highlightedComboCube != null)
		{
			foreach(Cube cube in highlightedCombo)
			{
				cube.EnableHighlight(Rotator.mainRotator.StickySide,false);
			}
			// Color is read on the sticky side before matching; only a positive match count runs
			// the mode's tap action, while the blockpop event fires with any count, zero included.
			int color = highlightedComboCube.GetSideColor(Rotator.mainRotator.StickySide, false);
			int match = holder.TryMatch(Rotator.mainRotator.StickySide,highlightedComboCube,color);
			if(match > 0)
			{
				//Action for Tap
				LevelManager.instance.gameMode.tapAction();
			}
			GameEventManager.sharedEventManager.triggerOccured(eGameEvent.blockpop, match, color);
			
			if(!firstComboDone)
			{
				firstComboDone = true;
			}
			highlightedCombo.Clear();
			highlightedComboCube = null;
		}
	}
	
	public void SwipeLazer(Vector3 position)
	{
	}
	
	public void NewGame()
	{
		MapNode node = MapManager.focusNode;
		GameStateManager.state = GameState.PLAY;

        int remLives = Statistics.globalStats.GetLives();
        // With no lives left only the out-of-lives screen is shown and nothing is reset.
        if (remLives <= 0)
        {
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.OutOfLives, "Screen - Out of lives");
            return;
        }

        AboutToLooseView.levelFailCount = -1;
		
		//Log game start
        if (node != null) GA.API.Design.NewEvent("level" + node.levelNumberBadge + ":begin");
		
		lastLevelChipCoinsCollected = 0;
        PowerWeapCharacter.tokensCanBeCancelled = false;

        AudioPlayerMusic musik = (AudioPlayerMusic)AudioSystem.PlayByKey("ccb_main_theme_map", false, false);
        if (musik != null) musik.SetMusicState(MusicState.Ingame);

        TalbeniaHandler.mainHandler.slotMachine.HireAll();
		
		// Outside the Game menu state this only asks for the switch; the reset below runs on a
		// later call made once menuState is Game, such as the one ChangeState makes when the Game
		// scene is not loaded.
		if (MenuManager.mainMenuManager.menuState != (int)MenuManager.States.Game)
		{
			MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Game, "Screen - Game");
			return;
		}	
		
		TutorialManager.resetAllTutorials();
		// The holder is created once and reused; every game resets it and hands it to the
		// renderer.
		if(holder == null) 
		{
			holder = new CubeHolder();
			holder.Create();
		}
		holder.Reset();
		cuberenderer.holder = holder;
		
		TalbeniaHandler.resetGameCaches();
		Cube.resetStaticVariables();
		
		
		if(Application.loadedLevelName != "Game")Application.LoadLevel("Game");
		
		if (NGUIManager.instance != null)	NGUIManager.instance.toggleGameHUD(true);
		
		//Reset stars
		if (node != null) PlayerPrefs.SetInt(MapManager.focusNode.nodeName, 0);
		
		score = 0;
		runningScoreFloat = 0f;
		saveScores = true;
		timer = 999;
		targetPopped = 0;
		firstComboDone = false;
		scoreTimer = 0;
		
		// A fresh mode manager per game; DestroyHighlight calls its tapAction.
		LevelManager.instance.gameMode = new GameModeManager();		
		talbeniaHandler.checkForcedCharacters();
		
		TutorialManager.mainManager.CheckForTutorials("init");
		
		// When an init tutorial is found, the unpause and the state manager's NewGame are not done
		// here.
		if(!TutorialManager.mainManager.tutorialFound)
		{
			GameStateManager.Unpause();
			GameStateManager.Instance.NewGame();
		}
        if (node != null) {
            GameModeManager.node = node;
			GA.API.Design.NewEvent("startplay:level" + node.nodeName);
		}

        if (CubeSpawnAnimator.instance != null)
            CubeSpawnAnimator.instance.StartAnimation();
        else Debug.Log("Error occurred, CubeSpawnAnimator.instance is null");
	}
	
	public void gameOver(bool levelAccomplished)
	{
		SocialManager.instance.adCheck(true);
		
		//Game fail/win telemetry:
		MapNode node = MapManager.focusNode;
        GA.API.Design.NewEvent("level" + node.levelNumberBadge + ":" + (levelAccomplished ? "success" : "failure"));
		
		HudCommander.instance.pauseUiTex.gameObject.SetActive(false);
        NyaBonusModeHandler.SetBonusMode(false);
		TutorialAnimationManager.instance.ResetTutorialAnimation();
		GameStateManager.state = GameState.END;
		
		Application.LoadLevel("WorldMap");
		IntroPopup.refreshPregame(false);
		TalbeniaHandler.mainHandler.DisableViews();
		
		// Blocks cube updates for one second after the game ends.
		mainLogic.noPlayerControlTimer = 1f;
		
		
		//Everyplay-meta
		SetEveryplayMeta();
		if(Everyplay.IsRecordingSupported() && SettingsViewController.everyplayOn)
		{
            Everyplay.FaceCamStopSession();
            Everyplay.StopRecording();
		}
		
		if (levelAccomplished)
		{
			SaveScores();
			TutorialManager.mainManager.CheckForTutorials("victory");
			AudioSystem.PlayByKey("ccb_ingame_LevelWon", false, false);
			
			// Stars are written in rising order so the highest threshold reached is what stays:
			// with thresholds 1000 and 2000, a score of 1500 leaves 2.
			PlayerPrefs.SetInt(MapManager.focusNode.nodeName, 1);
			if (score >= MapManager.focusNode.completionScoreTwoStar) {
				PlayerPrefs.SetInt(MapManager.focusNode.nodeName, 2);
			}
			if (score >= MapManager.focusNode.completionScoreThreeStar) {
				PlayerPrefs.SetInt(MapManager.focusNode.nodeName, 3);
			}
			TalbeniaHandler.mainHandler.SetQoobsToIdle();			
		} else {
			TutorialManager.mainManager.CheckForTutorials("fail");
			AudioSystem.PlayByKey("ccb_ingame_LevelFailed", false, false);
			// A failed level costs one life and pushes the currency state.
			Statistics.globalStats.RemoveLife();
			pushCurrencyChanges();
		}	
		
		if (levelAccomplished)
		{
          GA.API.Design.NewEvent("completedlevel" +":level"+node.nodeName);
          MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Score, "Screen - Level success");
		} else {
          GA.API.Design.NewEvent("failedlevel" +":level"+node.nodeName);
          MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Score, "Screen - Level fail");
		}

        // Every Talbenia loses its charge and gets its end-of-game call, win or lose.
        foreach (KeyValuePair<string, Talbenia> pair in TalbeniaManager.TalbeniaCollection)
        {
            Talbenia q = pair.Value;
            q.charge = 0.0f;
            q.endOfGame();
        }
	}
	
	
	public void SaveScores() {
		//Save high score
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("score", score + "");		
		// Score is posted to the Facebook Graph scores endpoint of the logged-in user.
		FB.API ("/me/scores", Facebook.HttpMethod.POST, null, data);
		
		SocialManager.instance.pushSocialActivity();
		
		StartCoroutine(SocialManager.instance.pushScore(score,LevelManager.activeLevel.levelNumberBadge));
	}

    public static void pushCurrency()
    {
        mainLogic.pushCurrencyChanges();
    }

	public void pushCurrencyChanges() 
	{
		StartCoroutine(SocialManager.instance.pushScore(0,"0"));
	}
	
	public void UpdateGameLogic(bool pauseInteraction)
	{
		// Without a holder a game is started first; without cubes nothing else runs this frame.
		if(holder == null) NewGame();
		if(CubeManager.currentCubes == null)return;
        if (Application.loadedLevelName == "Game")
        {
            // While control is blocked the countdown runs instead of cube updates and the
            // quick-clear clock.
            if (noPlayerControlTimer > 0)
            {
                noPlayerControlTimer -= Time.deltaTime;
            }
            else
            {
                foreach (Cube c in CubeManager.currentCubes)
                {
                    c.CubeUpdate(Time.deltaTime, pauseInteraction);
                }

                scoreTimer += Time.deltaTime;
            }
        }
		
		if(runningScoreFloat < score)
		{
			// Rises at 3500 points per second, so a 0.02 second frame adds 70; the score-up sound
			// plays every frame until the display catches up.
			runningScoreFloat += Time.deltaTime * 3500f;
			if(runningScoreFloat > score)runningScoreFloat = score;
            AudioSystem.PlayByKey("ccb_ingame_ScoreUp", false, false);
		}
	}
	
	/// <summary>
	/// Always returns true. Example: rawscore 100 one second after the last score with multiplier
	/// already 0.25 gives 0.5 and quickScore 50; a character score multiplier of 1 doubles
	/// matchValue to 200; the total is ceil(200 × 1) + 50 = 250, since matchBonusScore stays 0.
	/// </summary>
	public bool AddScore(int match, int color, int rawscore, int coins = 0, bool pushToBattleText = true)
	{
		float matchBonusScore = 0f;
		float matchValue = rawscore;
        int extraScore = 0;
        string bonus = string.Empty;

        int quickScore = 0;
        if (scoreTimer < 2f)
        {
            quickClearMultiplier += 0.25f;
            quickScore = (int)Mathf.Ceil(matchValue * quickClearMultiplier);
        }
        else
        {
            quickClearMultiplier = 0f;
        }
        extraScore = quickScore;

        float qMulti = TalbeniaHandler.mainHandler.getCharacterAffectedStat(color, "scoremulti");

        if (qMulti != 0)
        {
            matchValue *= 1f + qMulti;
            // The " (x2)" label is added for any non-zero multiplier, not only 1.
            bonus = " (x2)";
        }

        int totalMatchScore = (int)Mathf.Ceil(matchValue * (matchBonusScore + 1f)) + extraScore;
		// Each scoring call extends the level timer by the holder's bonus time when it is
		// positive.
		if(holder.matchBonusTime > 0)
		{
			AudioSystem.PlayByKey(string.Empty, false, false);
			timer += holder.matchBonusTime;
		}
		
		score += totalMatchScore;
		scoreTimer = 0;
		
		// The first flash shows matchValue with the character multiplier but without the
		// quick-clear bonus, which gets its own flash below.
		string text = string.Empty + matchValue + bonus;
		if(matchValue != 0 && pushToBattleText)
		{
			GUIStyle labelStyle = new GUIStyle();
			labelStyle.fontSize = 80;
			labelStyle.font = NGUIManager.instance.transform.GetComponentInChildren<ScoreFlash>().font;
			ScoreFlash.Push(text, labelStyle);
		}
		
		if(talbeniaHandler.IsTalbeniaPowerActivated(0))
        {
            AudioSystem.PlayByKey("ccb_ingame_BonusSignAppear_EPowerMode", false, false);
        }
        else
        {
            AudioSystem.PlayByKey("ccb_ingame_BonusSignAppear", false, false);
        }

        if (extraScore != 0 && pushToBattleText)
        {
            text = "\n+" + extraScore + string.Empty;
            GUIStyle labelStyle = new GUIStyle();
            labelStyle.fontSize = 80;
            labelStyle.font = NGUIManager.instance.transform.GetComponentInChildren<ScoreFlash>().font;
            ScoreFlash.Push(text, labelStyle);
            AudioSystem.PlayByKey("ccb_ingame_ExtraBonusSignAppear", false, false);
        }

        return true;
	}
	
	/// <summary>
	/// Builds an English list of hired slot names, such as "A, B and D" when slots 0, 1 and 3 are
	/// hired. Each branch reads only hired slots, so the default names never reach the output.
	/// </summary>
	public void SetEveryplayMeta()
	{
        Everyplay.SetMetadata("score", score);
        Everyplay.SetMetadata("chipcoins", lastLevelChipCoinsCollected);
        if(LevelManager.activeLevel != null)
            Everyplay.SetMetadata("world", LevelManager.activeLevel.worldName);

        int slotsHired = 0;

        bool slot0_hired = false;
        string slot0_name = "E";
        if(TalbeniaHandler.talbeniaSlotHired.Length > 0)
            if (TalbeniaHandler.talbeniaSlotHired[0] != null)
            {
                slot0_hired = true;
                slot0_name = TalbeniaHandler.talbeniaSlotHired[0].Name;
                slotsHired++;
            }

        bool slot1_hired = false;
        string slot1_name = "Nya";
        if (TalbeniaHandler.talbeniaSlotHired.Length > 1)
            if (TalbeniaHandler.talbeniaSlotHired[1] != null)
            {
                slot1_hired = true;
                slot1_name = TalbeniaHandler.talbeniaSlotHired[1].Name;
                slotsHired++;
            }

        bool slot2_hired = false;
        string slot2_name = "Kai";
        if(TalbeniaHandler.talbeniaSlotHired.Length > 2)
            if (TalbeniaHandler.talbeniaSlotHired[2] != null)
            {
                slot2_hired = true;
                slot2_name = TalbeniaHandler.talbeniaSlotHired[2].Name;
                slotsHired++;
            }

        bool slot3_hired = false;
        string slot3_name = "Big Wild";
        if(TalbeniaHandler.talbeniaSlotHired.Length > 3 )
            if (TalbeniaHandler.talbeniaSlotHired[3] != null)
            {
                slot3_hired = true;
                slot3_name = TalbeniaHandler.talbeniaSlotHired[3].Name;
                slotsHired++;
            }

        string charString = string.Empty;
        if (slotsHired == 4)
        {
            charString = slot0_name + ", " + slot1_name + ", " + slot2_name + " and " + slot3_name;
        }
        else if(slot0_hired)
        {
            charString = slot0_name;
            if(slotsHired == 2)
            {
                charString = charString + " and ";
                if(slot1_hired)
                    charString = charString + slot1_name;
                else if(slot2_hired)
                    charString = charString + slot2_name;
                else
                    charString = charString + slot3_name;
            }
            else if(slotsHired == 3)
            {
                charString = charString + ", ";
                if(slot1_hired)
                {
                    charString = charString + slot1_name + " and ";
                    if(slot2_hired)
                        charString = charString + slot2_name;
                    else
                        charString = charString + slot3_name;
                }
                else
                {
                    charString = charString + slot2_name + " and " + slot3_name;
                }
            }
        }
        else if(slotsHired == 3)
        {
            charString = slot1_name + ", " + slot2_name + " and " + slot3_name;
        }
        else if(slot1_hired)
        {
            charString = slot1_name;
            if(slot2_hired)
            {
                charString = charString + " and " + slot2_name;
            }
            else if(slot3_hired)
            {
                charString = charString + " and " + slot3_name;
            }
        }
        else if(slotsHired == 2)
        {
            charString = slot2_name + " and " + slot3_name;
        }
        else if(slot2_hired)
        {
            charString = slot2_name;
        }
        else if(slot3_hired)
        {
            charString = slot3_name;
        }

        // With no hired slots the title without the characters clause is used.
        if(slotsHired == 0)
        {
            Everyplay.SetMetadata("characters", string.Empty);
            Everyplay.SetMetadata("title", "{gamename}: {name} just beat {world} level {level}, and reached a score of {score}!");
        }
        else
        {
            Everyplay.SetMetadata("characters", charString);
            Everyplay.SetMetadata("title", "{gamename}: {name} just beat {world} level {level}, and with help from {characters}, they reached a score of {score}!");
        }
	}
}
