/*
 * Plays a goal or result banner for a single scene instance and pauses the game while it plays.
 * ShowGoal activates the object, cancels any animation still running, sets the text and starts
 * Animate. Animate waits for the tutorial to finish, slides the banner for two seconds, then calls
 * the callback, checks combinations and deactivates the object. OnEnable resets the win and lose
 * images each time it becomes active. GetGoalTextForNode builds the localized goal sentence from a
 * map node's level mode.
 */
using UnityEngine;
using System.Collections;

public class LevelGoalHint : MonoBehaviour {
	public UILabel hint;
	UIAnchor anchor;
	public AnimationCurve curve;
	
	static LevelGoalHint _instance;

	public GameObject youLostImg;
	public GameObject youWonImg;

	public static bool animating;

	public static LevelGoalHint Instance {
		get {
			return _instance;
		}
	}

	void Awake () {
		_instance = this;
		anchor = GetComponent<UIAnchor>();
	}

	/// <summary>
	/// The object is activated before StartCoroutine because Unity cannot start a coroutine on an
	/// inactive object. The returned Coroutine lets a caller yield until the banner and onComplete
	/// have finished.
	/// </summary>
	public static Coroutine ShowGoal(string text, bool intro = true, System.Action onComplete = null, bool failed = false) {
		Instance.gameObject.SetActive(true);

		// A call that replaces a running animation means the earlier call's onComplete is never
		// invoked.
		Instance.StopAllCoroutines();
		Instance.hint.text = text;

		return Instance.StartCoroutine(Instance.Animate(intro, failed, onComplete));
	}

	public void OnEnable()
	{
		youLostImg.SetActive(false);
		youWonImg.SetActive(false);
		hint.gameObject.SetActive(true);
	}


	IEnumerator Animate (bool intro, bool failed, System.Action onComplete) {
		
		while(TutorialManager.isPlaying) {
			yield return null;
		}


		// In the END state the slide and pause are skipped; only the callback, the combination
		// check and the deactivation run.
		if(GameStateManager.state != GameState.END) {
			if(intro) {
				HudCommander.instance.animation.Play("intro_hud_anim");
				hint.transform.localPosition = Vector3.up*-50;
			} else {
				hint.transform.localPosition = Vector3.zero;
				// A won outro swaps the text for the win image, while a failed outro keeps the
				// text visible.
				if(!failed) {
					youWonImg.SetActive(true);
					hint.gameObject.SetActive(false);
				}
			}

			animating = true;
			GameStateManager.Pause();

			float timer = 0;
			float duration = 2.0f;

			AudioSystem.PlayByKey("ccb_ingame_LevelTitle");
			while(timer < duration) {
				// The pause is reapplied on every frame, so the game stays paused for the whole
				// two seconds.
				GameStateManager.Pause();
				timer += Time.deltaTime;
				// The y offset is -0.48 minus 1.2 times the curve value. For example, a curve
				// value of 0.5 at timer 1 (t/d = 0.5) gives -1.08.
				anchor.relativeOffset = new Vector2(0, -0.48f + -curve.Evaluate(timer/duration) * 1.2f);
				yield return null;
			}
			animating = false;
			
			// Only the intro unpauses here; an outro leaves the game paused.
			if (intro) {
				GameStateManager.Unpause();

				//Destroy the object after the animation is over
				if (TutorialEvents.Instance != null) {
					Destroy (TutorialEvents.Instance);
				}
			}
		}

		if(onComplete != null) {
			onComplete();
		}

		CombinationSecurity.checkForCombinations();

		gameObject.SetActive(false);
	}

	/// <summary>
	/// A UseChar node with a null activation key returns an empty string. A pop colour of -1
	/// selects the sentence that names no colour.
	/// </summary>
	public static string GetGoalTextForNode (MapNode node) {
		string text = string.Empty;

		switch(node.levelMode) {
		case LevelModes.Coingain:
			int amount = node.secondGoalCoinsAmount;
			text = string.Format (LocalizationManager.GetFromKey ("LEVEL_GOAL_COINS"), amount);
			break;
		case LevelModes.UseChar:
			if(node.secondGoalActivation != null) {
				int number = node.secondGoalActivationCount;
				if(node.secondGoalActivation == "any") {
					text = string.Format (LocalizationManager.GetFromKey ("LEVEL_GOAL_CHAR"), number);
				} else {

					string name = LocalizationManager.GetFromKey(node.secondGoalActivation);
					text = string.Format (LocalizationManager.GetFromKey ("LEVEL_GOAL_CHAR_SPECIFIC"), name, number);
				}
			}
			break;
		case LevelModes.Crypto:
			int cryptoAmount = node.secondGoalCryptoglyphs;
			text = string.Format (LocalizationManager.GetFromKey ("LEVEL_GOAL_CRYPTO"), cryptoAmount);
			break;
		case LevelModes.Pop:
			int popAmount = node.secondGoalPopAmount;
			if(node.secondGoalPopColor == -1) {
				text = string.Format (LocalizationManager.GetFromKey ("LEVEL_GOAL_POP"), popAmount);
			} else {
				string color = LocalizationManager.GetFromKey(node.secondGoalColorName);
				text = string.Format (LocalizationManager.GetFromKey ("LEVEL_GOAL_POP_COLOR"), popAmount, color);
			}
			break;
		case LevelModes.Bug:
			int bugAmount = node.secondGoalBugsToHunt;
			text = string.Format (LocalizationManager.GetFromKey ("LEVEL_GOAL_BUGS"), bugAmount);
			break;
		case LevelModes.Star:
			text = LocalizationManager.GetFromKey ("LEVEL_GOAL_STARS");
			break;
		default:
			text = LocalizationManager.GetFromKey ("LEVEL_GOAL_DEFAULT");
			break;
		}

		return text;
	}
	
	/// <summary>
	/// Places the banner where the curve ends (t = 1), the same offset the animation reaches on its
	/// last frame.
	/// </summary>
	public void ResetPosition()
	{
		anchor.relativeOffset = new Vector2(0, -0.48f + -curve.Evaluate(1) * 1.2f);
	}
}
