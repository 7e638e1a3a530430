/*
 * Runs two tutorial systems. In the first, text tutorials are kept in a static dictionary;
 * PlayTutorial queues one, StartNextTutorial pauses the game and starts the front entry,
 * DisplayTextCoroutine steps through its instructions, and FinishedTutorial saves it to
 * PlayerPrefs and starts the next one. In the second, per-level event rows arrive as JSON from a
 * web service; CheckForTutorials picks rows by level badge and trigger state, and the
 * executeTutorialFlow coroutine runs each row's command through executeTutorialCommand, then waits
 * for the player action that row requires. Start assigns mainManager, which the static methods
 * dereference, so Start must run before any of them are called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TutorialManager : MonoBehaviour {
    /// <summary>
    /// Pairs each tutorial key with its highlight rectangle in screen pixels. Index 0 is the
    /// tutorial currently playing, and PositionText and FinishedTutorial both depend on that.
    /// </summary>
    private List<KeyValuePair<string, Rect>> _tutorialQueue;

	public static Dictionary<string, Tutorial> tutorials;
	public static int currentTutorial = -1;

	public static TutorialManager mainManager;

	public static bool skipLevelfinisher;
	public static bool ignoreGoaldetection;
	public static bool forceHighlighting;
	public static bool skipPrelevel;
	public static bool skipCharacterselection;
	public static bool disableOrangeBox;

	/// <summary>
	/// Seconds since the last tutorial command. executeTutorialCommand resets it to zero and Update
	/// adds frame time to it. Tap waits need at least one second, so the tap that ended the
	/// previous step does not also satisfy the next one.
	/// </summary>
	private float inputDelay;


    public static bool isPlaying {
        get {
            return _isPlaying;
        }
    }
    /// <summary>
    /// True from StartNextTutorial until FinishedTutorial, which keeps a second queued tutorial
    /// from starting on top of the first.
    /// </summary>
    private static bool _isPlaying = false;

	TextMesh tutorialText; // The UI text to show
	GameObject helperIcon; // Hint arrows in sprite form
	GameObject pointer;
	GameObject tapThat;

	/// <summary>
	/// Static so the last active level badge is kept for later CheckForTutorials calls made while
	/// no level is active.
	/// </summary>
	static string lastLevelKey;
	public bool tutorialFound;

	/// <summary>
	/// True while executeTutorialFlow runs. ShowHint refuses non-forced hints meanwhile, and
	/// clearing it on "init" makes an older flow exit at its next row.
	/// </summary>
	bool runningTutorial = false;


	void Start () {
		 _tutorialQueue = new List<KeyValuePair<string, Rect>>();
		mainManager = this;

		// Initialize the dictionary that keeps track of played tutorials.
		tutorials = new Dictionary<string, Tutorial>();
		// A key saved as played gets no entry, and HasPlayed counts a missing key as played.
		if(PlayerPrefs.GetInt("Swipe") == 0) tutorials.Add("Swipe", new Tutorial(new string[] {"TUTORIAL_SWIPE"}));
		// Loads the tutorial rows in the background, so TutorialJSon stays null for a while after
		// Start.
		StartCoroutine(BuildTutorials());
	}

	IEnumerator BuildTutorials() {

		// Waits until localization is loaded before making the request.
		while(!LocalizationManager.loaded) {
			yield return null;
		}

		WWWForm form = new WWWForm();
		form.AddField("userid", SocialManager.FacebookIdentifier());
		// Posts the user identifier, and the yield suspends the coroutine until the response has
		// arrived.
		WWW urlFetch = new WWW("http://api.tutorials.example/tutorial/1.2", form);
		yield return urlFetch;

		// Until this assignment, CheckForTutorials and scanForPrelevelDefines return early because
		// TutorialJSon is null.
		TutorialJSon = APIManager.loadFromCachefile(urlFetch, "tutorial", false);
	}

	/// <summary>
	/// Resets the in-memory flags only. Keys already saved in PlayerPrefs are still skipped when
	/// Start builds the dictionary.
	/// </summary>
	public static void resetAllTutorials() {
		foreach (Tutorial tutorial in tutorials.Values)
		{
			tutorial.hasPlayed = false;
		}
	}



	private SimpleJSON.JSONNode TutorialJSon;
	/// <summary>
	/// "init" resets the per-level flags and, if this level has no rows, shows the normal goal
	/// banner. States containing "notused:" start the flow only for a row whose trigger key equals
	/// the state and whose EventVarY equals turnsLeft. Any other state starts the flow whenever the
	/// last "init" found rows for this level. For example, "init" on a level with rows runs that
	/// level's "init" rows in order.
	/// </summary>
	public void CheckForTutorials(string state) {

		//get nodes from tutorialbank
		if ( TutorialJSon == null) {
			Debug.LogWarning("No tutorial bank");
			return;
		}


		//find level node
		if(LevelManager.activeLevel == null) {
			// With no active level and no remembered level, there is nothing to match against.
			if(lastLevelKey == null) {
				return;
			}
		} else {
			lastLevelKey = LevelManager.activeLevel.levelNumberBadge;
		}

		//if new level text, then reset all tutorial detection flags 
		if( state == "init") {
			runningTutorial = false;
			forceHighlighting = false;
			Rotator.isCutsceneRotation = false;
			ignoreGoaldetection = false;
			tutorialFound = false;
			skipLevelfinisher = false;

			TutorialAnimationManager.instance.gameObject.SetActive(true);

			//detect tutorial
			foreach (SimpleJSON.JSONNode node in TutorialJSon["data"].AsArray) {
				if(node["Level"].Value == lastLevelKey) {
					tutorialFound = true;

					if(node["TriggerKey"].Value.Contains("notused:")) {
						if(GameModeManager.turnsLeft != node["EventVarY"].AsInt) {
							continue;
						}

					}
				}
			}


			//if not found, show NORMAL mission text
			if ( !tutorialFound)  {

				//if the mission box comes up. allow resume from pause
				HudCommander.twistButton.SetActive(true);
				executeTutorialCommand("goalbanner:show", null,null);
				return;

			}
		}


		//play tutorial
		if(state == "notused:twist") {
			// The twist trigger is ignored while the twist button is hidden.
			if(!HudCommander.twistButton.activeInHierarchy) {
				return;
			}

		}

		if(state.Contains( "notused:")) {
			foreach (SimpleJSON.JSONNode node in TutorialJSon["data"].AsArray) {
				if(node["Level"].Value == lastLevelKey) {
					tutorialFound = true;
					if(node["TriggerKey"].Value == state) {
						if(node["TriggerKey"].Value == "notused:twist") {
							if(!HudCommander.twistButton.activeInHierarchy) {
								continue;
							}
						}
						if(GameModeManager.turnsLeft == node["EventVarY"].AsInt) {
							Debug.Log("node TutNode[EventVarY].AsInt" + node["EventVarY"].AsInt);

							// Started and stopped by name, because Unity's StopCoroutine(string)
							// only stops coroutines that were started with a string. Any previous
							// flow ends before the new one begins.
							StopCoroutine("executeTutorialFlow");
							StartCoroutine("executeTutorialFlow",state);
		
							return;
						}
					}
				}
			}
		}


		// tutorialFound keeps its value from the last "init" call, so later plain states rely on
		// that earlier check.
		if(tutorialFound) {

			// A "notused:" state that matched no row with the current turn count starts nothing
			// here.
			if(state.Contains("notused:")) {
				return;
			}

			StopCoroutine("executeTutorialFlow");
			StartCoroutine("executeTutorialFlow",state);

		}

	}

	/// <summary>
	/// Resets the three prelevel flags, then sets each one from this level's "init" rows. If the
	/// rows have not loaded yet, all three stay false.
	/// </summary>
	public void scanForPrelevelDefines(string levelBadge) {
		skipPrelevel = false;
		skipCharacterselection = false;
		disableOrangeBox = false;
		if (TutorialJSon == null) {
			return;
		}
		//detect tutorial
		foreach (SimpleJSON.JSONNode node in TutorialJSon["data"].AsArray) {
			if(node["Level"].Value == levelBadge && node["TriggerKey"].Value == "init") {
				if(node["EventType"].Value == "prelevel:disable") {
					skipPrelevel = true;
				}

				if(node["EventType"].Value == "characterselect:disable") {
					skipCharacterselection = true;
				}

				if(node["EventType"].Value == "disable:orangepanel") {
					disableOrangeBox = true;
				}
			}
		}
	
	}


	void Update() {
		inputDelay += Time.deltaTime;
	}





	private bool progressText;
	/// <summary>
	/// Walks every row in array order and handles those matching the remembered level and this
	/// state. For each row it waits out the optional delay (a Delay_(ms) of 1500 gives 1.5 s),
	/// waits for the end of the frame, runs the command, then blocks until the row's ActionReqd is
	/// met.
	/// </summary>
	IEnumerator executeTutorialFlow(string state) {
		runningTutorial = true;

		foreach (SimpleJSON.JSONNode TutNode in TutorialJSon["data"].AsArray) {
			if(TutNode["Level"].Value == lastLevelKey && TutNode["TriggerKey"].Value == state) {

				if(state.Contains("notused:")) {
					if(GameModeManager.turnsLeft != TutNode["EventVarY"].AsInt) {
						continue;
					}

				}


				// Ends this flow if an "init" call cleared the flag while the coroutine was
				// suspended.
				if(!runningTutorial) {
					yield break;
				}

				if( TutNode["Delay_(ms)"].AsFloat > 0) {
					yield return new WaitForSeconds(TutNode["Delay_(ms)"].AsFloat * 0.001f);
				}

				yield return new WaitForEndOfFrame();

				executeTutorialCommand(TutNode["EventType"].Value,TutNode["TextID"].Value,TutNode["EventVarX"].Value);

				if(TutNode["EventType"].Value == "speech:left" || TutNode["EventType"].Value == "speech:right") {
					yield return new WaitForSeconds( 1.5f);
				}


				if(TutNode["ActionReqd"].Value == "Swipe") {
					while(!Rotator.mainRotator.rotating) { 
						yield return new WaitForEndOfFrame();

					}
				}

				if(TutNode["ActionReqd"].Value == "TapAnywhere") {
					// Waits until the mouse button is held or a touch is present, and also until
					// at least one second has passed since the last command.
					while( (!Input.GetMouseButton(0) && Input.touchCount == 0) || inputDelay < 1f) {
						yield return new WaitForEndOfFrame();
					}
				}

				if(TutNode["ActionReqd"].Value == "Tap:clock") {
					while( (!Input.GetMouseButton(0) && Input.touchCount == 0) || inputDelay < 1f) { 
						yield return new WaitForEndOfFrame();
					}
				}
				if(TutNode["ActionReqd"].Value.Contains("wait")) {
					// "wait:500" becomes 500 ms, that is 0.5 s. float.Parse throws if the rest of
					// the value is not a number.
					float waittime = float.Parse(TutNode["ActionReqd"].Value.Replace("wait:",""));
					yield return new WaitForSeconds(waittime * 0.001f);
				}

				if(TutNode["ActionReqd"].Value == "LegalCombo") {

					// A legal combo counts as done once the score changes from its value at this
					// point.
					int oldscore = Logic.mainLogic.score;

					while(Logic.mainLogic.score == oldscore) { 
						yield return new WaitForEndOfFrame();
					}
				}

				//optionally despawn architect
				if(TutNode["EventType"].Value == "speech:left" || TutNode["EventType"].Value == "speech:right") {
					TutorialAnimationManager.instance.DespawnArchitect();
				}

				if(TutNode["EventType"].Value == "hint:tap") {
					TutorialAnimationManager.instance.PointStop();
				}

				if(TutNode["ActionReqd"].Value == "TapAnywhere") {
					yield return new WaitForSeconds(0.1f);
				}



			}

		}

		// Only reached after every matching row has been handled.
		runningTutorial = false;
	}


	/// <summary>
	/// Every call resets inputDelay, and the level event below is logged even for unknown commands,
	/// which otherwise do nothing. The method always returns false.
	/// </summary>
	bool executeTutorialCommand(string command, string TextID, string VarX) {
		inputDelay = 0;

		switch (command) {
		
		case "combohints:enable":
			forceHighlighting = true;
			break;

		case "spotlight:on":
			break;

		case "speech:left":
			// Speech commands also log which text was spoken.
			GA.API.Design.NewEvent( "level"+lastLevelKey + ":tutorialspeech:" + TextID);
			TutorialAnimationManager.instance.SpawnArchitectLeft(LocalizationManager.GetFromKey(TextID));
			break;
		
		//display a floating box with "speech" as text 
		case "speech:right":
			GA.API.Design.NewEvent( "level"+lastLevelKey + ":tutorialspeech:" + TextID);
			TutorialAnimationManager.instance.SpawnArchitectRight(LocalizationManager.GetFromKey(TextID));
			break;


		//start auto cube rotate in next direciton
		case "cube:autospin:start":
			Rotator.isCutsceneRotation = true;
			break;

		//stop auto cube rotate
		case "cube:autospin:stop":
			Rotator.isCutsceneRotation = false;
			Rotator.mainRotator.StartSnapping();
			CombinationSecurity.checkForCombinations();
			break;
			
		case "disable:goalbriefing":
			ignoreGoaldetection = true;
			break;

		case "hintimage:show":
			TutorialAnimationManager.instance.ShowHintimage(VarX);
			break;

		case "hintimage:hide":
			TutorialAnimationManager.instance.HideHintimage();
			break;

		//point here with hand
		case "hint:tap":
			// Screen centre in normalized coordinates.
			TutorialAnimationManager.instance.PointStart(new Vector2(0.5f,0.5f));
			break;
			
		case "hint:swipe":
			mainManager.ShowHint("TutorialArrow", true);
			break;
			
		case "cube:rotator:lock":
			Rotator.mainRotator.allowSwipe = false;
			break;
				
		case "cube:rotator:unlock":
			Rotator.mainRotator.allowSwipe =true;
			break;




		//tutorials force a false combo to appear
		case "cube:forcecombo:front":
			CombinationSecurity.forceCombinations(Rotator.mainRotator.StickySide, 3);
			CombinationSecurity.checkForCombinations();
			break;
		//tutorials show the mission description, and pause game while talking
		case "goaldisplay:show":
			// The game is unpaused and restarted before turnsLeft is set from the level's turn
			// limit and the game mode is prepared. This order means the turn limit set here is the
			// value in place after the restart.
			ignoreGoaldetection = false;
			HudCommander.topleftPanel.SetActive(true);
			HudCommander.toprightPanel.SetActive(true);
			HudCommander.topleftPanelBG.SetActive(true); 
			HudCommander.toprightPanelBG.SetActive(true);

			GameStateManager.Unpause();
			GameStateManager.Instance.NewGame();
			
			LevelGoalHint.ShowGoal(LevelGoalHint.GetGoalTextForNode(LevelManager.activeLevel),true);


			GameModeManager.turnsLeft = LevelManager.activeLevel.turnLimit;

			LevelManager.instance.gameMode.PrepareGamemode();

			break;
				
		case "leftUIBox:hide":
			HudCommander.topleftPanel.SetActive(false);
			HudCommander.topleftPanelBG.SetActive(false);
			break;
				
		case "rightUIBox:hide":
			HudCommander.toprightPanel.SetActive(false);
			HudCommander.toprightPanelBG.SetActive(false);
			break;

		case "leftUIBox:show":
			HudCommander.topleftPanel.SetActive(true);
			HudCommander.topleftPanelBG.SetActive(true);
			break;
				
		case "rightUIBox:show":
			HudCommander.toprightPanel.SetActive(true);
			HudCommander.toprightPanelBG.SetActive(true);
			break;

		case "twistbutton:hide":
			HudCommander.twistButton.SetActive(false);

			break;
			
		case "twistbutton:show":
			HudCommander.twistButton.SetActive(true);
			break;


		case "autofinish:disable":
			skipLevelfinisher = true;
			break;

		case "goalbanner:show":
			LevelGoalHint.ShowGoal(LevelGoalHint.GetGoalTextForNode(LevelManager.activeLevel),true);
			break;

		}
		// Logged after the switch for every command, including the cases above that logged
		// already.
		GA.API.Design.NewEvent( "level"+lastLevelKey + ":" + command);

		return false;
	}



	/// <summary>
	/// Linear scan, so the same key cannot be queued twice.
	/// </summary>
	private static bool IsQueued(string s) {
		foreach (KeyValuePair<string, Rect> kvp in mainManager._tutorialQueue) {
			if(kvp.Key == s) return true;
		}

		return false;
	}

	/// <summary>
	/// Does nothing for played, unregistered or cutscene-blocked keys. If another tutorial is
	/// playing, the key waits in the queue until FinishedTutorial calls StartNextTutorial.
	/// </summary>
	public static void PlayTutorial(string key, Rect highlightArea) {
		if (HasPlayed(key) || !tutorials.ContainsKey(key) || CutscenePlayer.isPlaying) return;
		if (!IsQueued(key)) mainManager._tutorialQueue.Add(new KeyValuePair<string, Rect>(key, highlightArea));
		MiniMessage.HideMessage();

		StartNextTutorial();
	}

	/// <summary>
	/// The default rectangle spans three screen sizes, starting one screen below and left, so it
	/// touches all four screen halves. PositionText then moves the text down by half the
	/// orthographic size.
	/// </summary>
	public static void PlayTutorial(string key) {
        PlayTutorial(key, new Rect(-Screen.width, -Screen.height, Screen.width*3, Screen.height*3));
    }

	public static void PlayTutorial(string key, Renderer renderer) {
		PlayTutorial(key, TutorialSpotlight.GetHighlightRect(renderer));
	}

	/// <summary>
	/// Returns without starting anything while a tutorial plays or the cube is snapping or
	/// rotating. The queued entry then waits for the next PlayTutorial or FinishedTutorial call.
	/// The text mesh is created once, on the first start, under the HUD camera.
	/// </summary>
	private static void StartNextTutorial() {
		if (isPlaying || mainManager._tutorialQueue.Count < 1
		    || Rotator.mainRotator.snapping || Rotator.mainRotator.rotating) {
            return;
        }
        _isPlaying = true;
        var keyToStart = mainManager._tutorialQueue[0].Key;
        
		if(mainManager.tutorialText == null) {
			GameObject tutorialTextObject = new GameObject("Tutorial Text");
			mainManager.tutorialText = tutorialTextObject.AddComponent<TextMesh>();

			Font amadeusFont = Resources.Load("Amadeus50") as Font;

			mainManager.tutorialText.font = amadeusFont;
			mainManager.tutorialText.renderer.material = amadeusFont.material;

			mainManager.tutorialText.anchor = TextAnchor.MiddleCenter;

			// Meet some main men
			GameObject hudCamera = GameObject.Find("HUD_Camera");

			tutorialTextObject.transform.localScale = Vector3.one * 0.1f;
			tutorialTextObject.transform.position = hudCamera.transform.position + hudCamera.transform.forward * 0.5f;

			tutorialTextObject.transform.rotation = hudCamera.transform.rotation;

			tutorialTextObject.transform.parent = hudCamera.transform;
		}

		GameStateManager.Pause();
        mainManager.StartCoroutine(mainManager.StartTutorialDelayed(keyToStart));
	}

    /// <summary>
    /// Tutorial.delay is in seconds and defaults to 0.
    /// </summary>
    private IEnumerator StartTutorialDelayed(string key) {
		yield return new WaitForSeconds(tutorials[key].delay);

		mainManager.RemoveHint();
		mainManager.PositionText();

		if(mainManager == null) {
			Debug.LogError("Where's my manager???");
		} else {
			mainManager.DisplayText(key);
		}
	}

	/// <summary>
	/// Centres the text, then moves it away from the front entry's highlight rectangle. Screen y
	/// grows upward, so the rectangle starting at y = 0 is the bottom half. With orthographic size
	/// 5 and aspect 1.6, a highlight only on the left shifts the text right by 2 units.
	/// </summary>
	void PositionText() {
		tutorialText.transform.localPosition = new Vector3(0, 0, tutorialText.transform.localPosition.z);

		// Cheap, nasty hack to force text to be visible. We'll need a more robust solution.

		bool top = false, bottom = false, left = false, right = false;
		if(Intersect(_tutorialQueue[0].Value, new Rect(0, 0, Screen.width, Screen.height/2))) {
			bottom = true;
		}

		if(Intersect(_tutorialQueue[0].Value, new Rect(0, Screen.height/2, Screen.width, Screen.height/2))) {
			top = true;
		}

		if(Intersect(_tutorialQueue[0].Value, new Rect(0, 0, Screen.width/2, Screen.height))) {
			left = true;
		}

		if(Intersect(_tutorialQueue[0].Value, new Rect(Screen.width/2, 0, Screen.width/2, Screen.height))) {
			right = true;
		}

		Camera cam = tutorialText.transform.parent.camera;
		if(!top && !bottom) {

		} else if(top) {
			tutorialText.transform.localPosition -= new Vector3(0, cam.orthographicSize / 2);
		} else {
			tutorialText.transform.localPosition += new Vector3(0, cam.orthographicSize / 2);
		}
	
		if(left && !right) {
			tutorialText.transform.localPosition += new Vector3(cam.orthographicSize * cam.aspect/4, 0);
		}
		else if(right && !left) {
			tutorialText.transform.localPosition -= new Vector3(cam.orthographicSize * cam.aspect/4, 0);
		}
	}

    /// <summary>
    /// Strict comparisons mean rectangles that only share an edge do not intersect: b = (0,0,10,10)
    /// and a = (10,0,5,5) give c1 = 10 &lt; 10, which is false.
    /// </summary>
    public static bool Intersect(Rect b, Rect a)
    {
        bool c1 = a.x < (b.x + b.width);
        bool c2 = (a.x + a.width) > b.x;
        bool c3 = a.y < (b.y + b.height);
        bool c4 = (a.y + a.height) > b.y;
        return c1 && c2 && c3 && c4;
    }

	/// <summary>
	/// While a flow runs, only forced hints show, and hint:swipe forces its hint. The old hint is
	/// removed even when the rotating or not-playing checks then return early.
	/// </summary>
	public void ShowHint(string name, bool force = false) {
		if(runningTutorial && !force) {
			return;
		}

		RemoveHint();

		if(Rotator.mainRotator.rotating) {
			return;
		}

		if(!GameStateManager.IsPlaying) {
			return;
		}

		helperIcon = (GameObject)Instantiate(Resources.Load("Tutorial/" + name));

		if(helperIcon != null) {
			helperIcon.transform.position = GameObject.Find ("HUD_Camera").transform.position + Vector3.forward;
		}
    }

	/// <summary>
	/// Maps a screen point to HUD world space. The offset from the screen centre, divided by the
	/// screen size and doubled, times the half-extent: on 800x600 with size 5 and aspect 4/3, the
	/// point (400,400) gives x = 0 and y = (100/600)·5·2 ≈ 1.67.
	/// </summary>
	public GameObject CreateTutorialHintAt(string objectName, Vector2 screenPoint, string message = "") {
		RemovePointer();

		GameObject prefab = Resources.Load("Tutorial/" + objectName) as GameObject;
		helperIcon = Instantiate(prefab) as GameObject;

		// Local scale is set back to the prefab's own value after parenting under the UI root.
		helperIcon.transform.parent = NGUIManager.instance.transform;
		helperIcon.transform.localScale = prefab.transform.localScale;


		Camera cam = GameObject.Find("HUD_Camera").camera;
		helperIcon.transform.position = cam.transform.position + Vector3.forward;

		float x = (screenPoint.x - Screen.width/2)/Screen.width * cam.orthographicSize * cam.aspect;
		float y = (screenPoint.y - Screen.height/2)/Screen.height * cam.orthographicSize;

		helperIcon.transform.position += new Vector3(x, y, 0)*2;


		return helperIcon;
	}


	public void ShowPointer(Vector2 screenPoint, string message = "") {
		RemovePointer();
	}


	/// <summary>
	/// Uses the same screen-to-HUD mapping as CreateTutorialHintAt. The "Left" child's renderer is
	/// turned on for points in the left half of the screen, and the "Right" one otherwise.
	/// </summary>
	public void TapThat(Vector2 screenPoint) {
		RemoveTapThat();
	
		tapThat = (GameObject)Instantiate(Resources.Load("Tutorial/TapThatArrow"));

		Camera cam = GameObject.Find("HUD_Camera").camera;
		tapThat.transform.position = cam.transform.position + Vector3.forward;
		
		float x = (screenPoint.x - Screen.width/2)/Screen.width * cam.orthographicSize * cam.aspect;
		float y = (screenPoint.y - Screen.height/2)/Screen.height * cam.orthographicSize;
		
		tapThat.transform.position += new Vector3(x, y, 0)*2;
		
		if(screenPoint.x < Screen.width/2) {
			tapThat.transform.FindChild("Left").renderer.enabled = true;
		} else {
			tapThat.transform.FindChild("Right").renderer.enabled = true;
		}
	}

	/// <summary>
	/// Projects the target's world position through the HUD camera to get a screen point.
	/// </summary>
	public void ShowPointer(MonoBehaviour target, string message = "") {
		ShowPointer(GameObject.Find("HUD_Camera").camera.WorldToScreenPoint(target.transform.position), message);
	}
	
	public void TapThat(MonoBehaviour target) {
		TapThat( GameObject.Find("HUD_Camera").camera.WorldToScreenPoint(target.transform.position));
	}
	
	public void TapThat(Transform target) {
		TapThat(GameObject.Find("HUD_Camera").camera.WorldToScreenPoint(target.position));
	}


	public void RemoveHint() {
		if(helperIcon != null) {
			Destroy(helperIcon);
			helperIcon = null;
		}
	}

	public void RemovePointer() {
		if(pointer != null) {
			Destroy(pointer);
			pointer = null;
		}
	}

	public void RemoveTapThat() {
		if(tapThat != null) {
			Destroy(tapThat);
			tapThat = null;
		}
	}

	void DisplayText(string key) {
		StartCoroutine(DisplayTextCoroutine(key));
	}

	/// <summary>
	/// Plays the entry events, shows instruction 0, then checks CanProgress once per frame. With
	/// two instructions, the first progress shows index 1 and the second ends the loop and calls
	/// FinishedTutorial. An empty instruction array finishes at once.
	/// </summary>
	IEnumerator DisplayTextCoroutine(string key) {
		Tutorial t = tutorials[key];

		int i = 0;

		if(t.entryEvents != null) {
			foreach(string e  in t.entryEvents) {
				TutorialEvents.PlayEvent(e);
			}
		}

		if(t.instructions.Length > 0) {
			ShowText(t.instructions[i], key);
		}

		while(i < t.instructions.Length) {
			if(CanProgress()) {
				progressText = false;
				++i;
				if(i < t.instructions.Length) {
					ShowText(t.instructions[i], key);
				}
			}
			yield return null;
		}

		FinishedTutorial(key);

		yield return null;
	}

	/// <summary>
	/// Without the UI manager, Space or a mouse click advances the text. With it, only OkCallback
	/// can set progressText.
	/// </summary>
	bool CanProgress() {
		if(NGUIManager.instance == null) {
			return Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0);
		} else {
			return progressText;
		}
	}

	/// <summary>
	/// Presses are ignored until the speech bubble animation has played at least 10 frames.
	/// </summary>
	void OkCallback() {
		GameObject go = NGUIManager.SceneBank["SpeechBubble"];
		if(go.GetComponentInChildren<UI2DSpriteAnimation>() != null
		   && go.GetComponentInChildren<UI2DSpriteAnimation>().framesplayed < 10) {
			return;
		}
		NGUIManager.instance.displayingBubble = false;

		progressText = true;
	}

	/// <summary>
	/// Key of the message currently shown, so ShowText skips repeats. Cleared when a tutorial
	/// finishes.
	/// </summary>
	static string keyShowing = string.Empty;

	/// <summary>
	/// The localized text is split on '+': the first part is the message and the second is the
	/// button label, which defaults to "Ok!". "Swipe+Got it" shows "Swipe" with a "Got it" button.
	/// </summary>
	void ShowText(string message, string key) {
		if(keyShowing == message) return;

		string localisedMessage = LocalizationManager.GetFromKey(message);

		string[] splitted = localisedMessage.Split('+');
		localisedMessage = splitted[0];

		if(NGUIManager.instance == null) {
			mainManager.tutorialText.text = localisedMessage;
		} else {
			if(splitted.Length > 1) {
				NGUIManager.instance.speechBubble(localisedMessage, new EventDelegate(mainManager, "OkCallback"), splitted[1]);
			} else {
				NGUIManager.instance.speechBubble(localisedMessage, new EventDelegate(mainManager, "OkCallback"), "Ok!");
			}
			InGameTutorial.instance.DisplayTutorial(message, false);
		}

		keyShowing = message;
	}

	/// <summary>
	/// Runs the exit events, removes queue index 0 on the premise that it holds this key, and saves
	/// the key as 1 in PlayerPrefs so later sessions omit it. It then unpauses the game and tries
	/// to start the next queued tutorial.
	/// </summary>
	public static void FinishedTutorial(string key) {
        if(!isPlaying) Debug.LogError("Attempted to finish tutorial, but unable to detect a tutorial in progress.");
		if(tutorials[key].exitEvents != null) {
			foreach(string e  in tutorials[key].exitEvents) {
				TutorialEvents.PlayEvent(e);
			}
		}

			keyShowing = string.Empty;
			mainManager.tutorialText.text = string.Empty;

			// Clear this tutorial from the queue
			mainManager._tutorialQueue.RemoveAt(0);
			tutorials[key].hasPlayed = true;

			// Save that it's played
			PlayerPrefs.SetInt(key, 1);
			PlayerPrefs.Save();
		
			_isPlaying = false;

			GameStateManager.Unpause();

			StartNextTutorial();

	}

	/// <summary>
	/// A null dictionary counts as not played, and a missing key counts as played.
	/// </summary>
	public static bool HasPlayed(string key) {
		if(tutorials == null) {
			return false;
		} else if(!tutorials.ContainsKey(key)) {
			return true;
		}

		return tutorials[key].hasPlayed;
	}
}

/// <summary>
/// Plain data for one text tutorial: instruction localization keys, event strings for
/// TutorialEvents.PlayEvent on entry and exit, and a start delay in seconds.
/// </summary>
public class Tutorial {

    public string[] instructions;
    public bool hasPlayed = false;
	public string[] entryEvents;
	public string[] exitEvents;
	public float delay;

    public Tutorial(string[] instructions, float delay = 0)
    {
        this.instructions = instructions;
		this.delay = delay;
	}

    public Tutorial(string[] instructions, string[] entryEvents, float delay = 0)
    {
        this.instructions = instructions;
		this.entryEvents = entryEvents;
		this.delay = delay;
	}

    public Tutorial(string[] instructions, string[] entryEvents, string[] endEvents, float delay = 0)
    {
        this.instructions = instructions;
		this.entryEvents = entryEvents;
		this.exitEvents = endEvents;
		this.delay = delay;
	}

    /// <summary>
    /// True when an instruction exists after index i: with three instructions, it is true for 0 and
    /// 1.
    /// </summary>
    public bool HasNext(int i)
    {
        return i < instructions.Length - 1;
    }
}
