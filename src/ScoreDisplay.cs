/*
 * Builds the level result screen: score stars, the score and second-goal checkboxes, collected
 * coins and a ranked friend leaderboard, plus a toggle for the gameplay-sharing icon. OnEnable
 * rebuilds all of it from LevelManager.activeLevel, the static lastScore and the level-goal state
 * in HudCommander. OnDisable restores the map path when playPinAnimation is set, clearing that
 * flag both here and on SuccessLevelScreenView.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ScoreDisplay : MonoBehaviour, ILocalizable {
	public GameObject scoreContainer;
	public GameObject chipCoinContainer;
	public GameObject secondGoalContainer;
	public Texture[] checkBoxIcons;
	
	public	UITexture[] stars;
	public	UITexture[] stars_foreground;
	
	public GameObject friendScorePrefab;
	public GameObject uiGrid;
	public GameObject fbButton;
	public GameObject connected;
	public GameObject disconnected;
	public UILabel headlineLabel;
	public UILabel descriptLabel;
	public UILabel retryButtonlabel;
	public UILabel toCoreButtonLabel;
	
	public UILabel leaderboardHeader;
	public UILabel leaderboardYou;
	public UILabel leaderboardDesc;
	public UILabel leadervoardButtonConnect;
	
	public	UITexture		everyplayIconObject;
	public  UIButton everyplayIconButton;
	public	Texture			everyplayIconOn;
	public	Texture			everyplayIconOff;
	
	private float scrollViewY;
	
	/// <summary>
	/// Used for the stars, the score label and the score checkbox. The leaderboard ranks
	/// playerScores() instead.
	/// </summary>
	public static int lastScore = 0;
	
	public static bool playPinAnimation;
	
	void ILocalizable.SetStrings() {
		var headlineString = LocalizationManager.GetFromKey("LEVELFAIL_HEADER");
		headlineLabel.text = string.Format(headlineString, LevelManager.activeLevel.levelNumberBadge);
		descriptLabel.text = LocalizationManager.GetFromKey("LEVELFAIL_DESC");
		retryButtonlabel.text = LocalizationManager.GetFromKey("BUTTON_RETRY");
		leaderboardHeader.text = LocalizationManager.GetFromKey("LEADERBOARD_HEADER");
		leaderboardDesc.text = LocalizationManager.GetFromKey("LEADERBOARD_CONNECT_DESC");
		leadervoardButtonConnect.text = LocalizationManager.GetFromKey("BUTTON_CONNECT");
		toCoreButtonLabel.text = LocalizationManager.GetFromKey("TOOLBAR_BUTTON_CORE");
	}
	
	public void ResetConnectedPanels() {
		if (SocialManager.AuthedRecord()) {
			connected.SetActive(true);
			disconnected.SetActive(false);
		} else {
			connected.SetActive(false);
			disconnected.SetActive(true);
		}
	}
	
	/// <summary>
	/// Nothing is built without an active level.
	/// </summary>
	public void OnEnable() {
		if ( LevelManager.activeLevel == null ) return;
		
		NGUImap.togglePath(false);
		RefreshStars(ScoreDisplay.lastScore, LevelManager.activeLevel.completionScoreGoal, LevelManager.activeLevel.completionScoreTwoStar, LevelManager.activeLevel.completionScoreThreeStar);
		ResetConnectedPanels();
		MenuTransition.Open(gameObject);
		
		// With the sharing pref set to 1, the icon opens the share screen directly. Otherwise a
		// click asks for confirmation first.
		if (Everyplay.IsRecordingSupported()) {
			if (PlayerPrefs.GetInt("EveryplayToggle") == 1) {
				everyplayIconObject.mainTexture = everyplayIconOn;
				everyplayIconButton.simpleClick = NGUIManager.instance.OpenEveryplayShare;
			} else {
				everyplayIconObject.mainTexture = everyplayIconOff;
				// Confirming stores the pref and swaps in the direct share handler, so later
				// clicks skip the popup.
				var turnOnEveryplay = new System.Action(() => {
					PlayerPrefs.SetInt("EveryplayToggle", 1);
					everyplayIconObject.mainTexture = everyplayIconOn;
					everyplayIconButton.simpleClick = NGUIManager.instance.OpenEveryplayShare;
				});
				
				everyplayIconButton.simpleClick = new System.Action(() => {
					NGUIManager.instance.popup(
							LocalizationManager.GetFromKey("ENABLE_EVERYPLAY_BODY"),
							LocalizationManager.GetFromKey("ENABLE_EVERYPLAY_HEADER"), 
							null, 
							turnOnEveryplay, 
							false, 
							LocalizationManager.GetFromKey("ENABLE_EVERYPLAY_BUTTON"), 
							null, false, true, 0,0,-1,-1, false, false, -1f, false, true);
				});
			}
		}
		
		// score value
		
		scoreContainer.transform.FindChild("Scoreline").GetComponent<UILabel>().text = ""+ScoreDisplay.lastScore;
		
		chipCoinContainer.transform.FindChild("Scoreline").GetComponent<UILabel>().text = ""+Logic.mainLogic.lastLevelChipCoinsCollected;
			
		// checkBoxIcons[0] marks a met goal and [1] an unmet one. Both this check and the
		// second-goal check below use that order.
		if ( ScoreDisplay.lastScore >= LevelManager.activeLevel.completionScoreGoal ) {
			scoreContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = checkBoxIcons[0];
		} else {
			scoreContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = checkBoxIcons[1];
		}

		// Second goal

		if ( HudCommander.currentLevelGoalCompleted ) {
			secondGoalContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = checkBoxIcons[0];
		} else {
			secondGoalContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = checkBoxIcons[1];
		}
		
		secondGoalContainer.transform.FindChild("secondgoal_img").GetComponent<UITexture>().mainTexture = HudCommander.currentLevelGoalImage;
		// Starts from the HUD's goal text, and each matching mode replaces it with achieved/target
		// counts. The pop-amount check comes last, so it overrides any mode.
		var secondGoalText = HudCommander.currentLevelGoalText;
		
		if (LevelManager.activeLevel.levelMode == LevelModes.Coingain) {
			secondGoalText = ""+Logic.mainLogic.lastLevelChipCoinsCollected+"/"+LevelManager.activeLevel.secondGoalCoinsAmount;
		}
		
		if (LevelManager.activeLevel.levelMode == LevelModes.UseChar) {
			secondGoalText = ""+Logic.targetPopped+"/"+LevelManager.activeLevel.secondGoalActivationCount;
		}
		
		if (LevelManager.activeLevel.levelMode == LevelModes.Crypto) {
			secondGoalText = ""+Logic.targetPopped+"/"+LevelManager.activeLevel.secondGoalCryptoglyphs;
		}
		
		if (LevelManager.activeLevel.levelMode == LevelModes.Bug) {
			secondGoalText = ""+Logic.targetPopped+"/"+LevelManager.activeLevel.secondGoalBugsToHunt;
		}
		
		if (LevelManager.activeLevel.secondGoalPopAmount != 0) {
			secondGoalText = ""+Logic.targetPopped+"/"+LevelManager.activeLevel.secondGoalPopAmount;
		}
		
		secondGoalContainer.transform.FindChild("Scoreline").GetComponent<UILabel>().text = secondGoalText;
		
		// Destroy is deferred to frame end, so the old rows are still there while the new ones are
		// added.
		foreach (Transform t in uiGrid.transform) {
			Destroy(t.gameObject);
		}
		
		var fsList = new List<FriendScoreEntry>(LevelManager.activeLevel.friendScores);
		// Incorporate player in score list:
		var self = new FriendScoreEntry() { score = LevelManager.activeLevel.playerScores(), friendname = "You", fbid = SocialManager.FacebookIdentifier() };
		fsList.Add(self);
		
		// A stable sort with the player appended last, so on a tie the friends rank above "You".
		fsList = fsList.OrderByDescending(x => x.score).ToList();
		
		for (int i = 0; i < fsList.Count; i++) {
			
			var go = Instantiate(friendScorePrefab) as GameObject;
			go.transform.parent = uiGrid.transform;
			go.transform.localScale = friendScorePrefab.transform.localScale;
			
			go.transform.FindChild("FriendName").GetComponent<UILabel>().text = fsList[i].friendname;
			go.transform.FindChild("Scoreline").GetComponent<UILabel>().text = ""+fsList[i].score;
			
			go.transform.FindChild("star_img/position").GetComponent<UILabel>().text = ""+(i+1);
			
			var faceTag = go.transform.GetComponentInChildren<FBPlayerFace>();
			
			if (faceTag != null) {
				faceTag.forceID(fsList[i].fbid);
			}
			
			var dscript = go.GetComponent<UIDragScrollView>();
			var uisv = uiGrid.transform.parent.GetComponent<UIScrollView>();
			uiGrid.GetComponent<UIGrid>().Reposition();
			
			if ( dscript != null && uisv != null){
				dscript.scrollView = uisv;
				uisv.ResetPosition();
			}
		}

		// Resets the scroll view again after a short delay, once the deferred destroys have
		// completed.
		StartCoroutine(ResetScrollView(0.01f));
		
		// Forces the panel to redraw so the retextured icons and new rows show at once.
		this.GetComponent<UIPanel>().RebuildAllDrawCalls();
		this.GetComponent<UIPanel>().Refresh();
	}
	
	private IEnumerator ResetScrollView(float delay) {
		yield return new WaitForSeconds(delay);
		
		var scrollView = uiGrid.transform.parent.GetComponent<UIScrollView>();
		
		if (scrollView != null) scrollView.ResetPosition();
	}
	
	/// <summary>
	/// Same band logic as in the pre-level screen. For example, with bands 1000/2000/3000 and
	/// lastScore=2500, stars 0 and 1 are full and star 2 is half filled.
	/// </summary>
	private void RefreshStars(float score, float s1, float s2, float s3) {
		for (var i = 0; i < stars_foreground.Length; i++) {
			stars_foreground[i].gameObject.SetActive(false);
		}
		
		for (var i = 0; i < stars.Length; i++) {
			stars[i].fillAmount = 0;
		}
		
		var star = new float[3];
		star[0] = Mathf.Clamp(score / s1, 0f, 1f);
		star[1] = Mathf.Clamp((score - s1) / (s2 - s1), 0f, 1f);
		star[2] = Mathf.Clamp((score - s2) / (s3 - s2), 0f, 1f);
		
		for (var i = 0; i < 3; i++) {
			if ( star[i] != 0 ) {
				stars[i].fillAmount = star[i];
				if ( star[i] >= 1.0 ) {
					stars_foreground[i].gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Waits timeDelay seconds and then plays the success clip through the legacy Animation
	/// component.
	/// </summary>
	public IEnumerator AnimateResultScreen(float timeDelay) {
		yield return new WaitForSeconds(timeDelay);
		
		animation.Play("result_screen_success");
	}
		
	public void GoToCore() {
		MenuManager.mainMenuManager.ChangeState((int) MenuManager.States.TalbeniaCore, "Screen - Core");
	}
	/// <summary>
	/// Loads the world map and then checks for tutorials tied to the map.
	/// </summary>
	public void CancelButtonHandler() {
		NGUIManager.instance.LoadWorldMap();
		TutorialManager.mainManager.CheckForTutorials("map");
	}
	
	void OnDisable() {
		// Turns the map path back on and clears the flag on both result screens so the pin
		// animation only runs once.
		if ( playPinAnimation ) {
			NGUImap.togglePath(true);
			playPinAnimation = false;
			SuccessLevelScreenView.playPinAnimation = false;
		}
	}
}
