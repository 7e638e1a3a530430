/*
 * Fills the level-success results screen each time it is enabled. It shows the score and the
 * collected chip coins, check icons for the score goal and the second goal, a progress line for
 * that goal, and the optional Everyplay share button. It also builds a leaderboard of friends'
 * scores plus the player's own, sorted highest first. AnimateStars then fills up to three star
 * gauges in order against the thresholds it is given, using the fill sound created in OnEnable.
 * The next and cancel handlers return to the map or enter the following node, and OnDisable plays
 * the map pin animation when the static flag asks for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SuccessLevelScreenView : MonoBehaviour, ILocalizable
{
	public GameObject scoreContainer;
	public GameObject chipCoinContainer;
	public GameObject secondGoalContainer;
	public Texture[] checkBoxIcons;
	public UITexture[] stars;
	public UITexture[] stars_foreground;
	public GameObject friendScorePrefab;
	public GameObject uiGrid;
	public GameObject fbButton;
	public GameObject connected;
	public GameObject disconnected;
	public UILabel headlineLabel;
	public UILabel descriptLabel;
	public UILabel shareButtonlabel;
	public UILabel nextButtonLabel;
	public UILabel leaderboardHeader;
	public UILabel leaderboardYou;
	public UILabel leaderboardDesc;
	public UILabel leadervoardButtonConnect;
	/// <summary>
	/// When true at disable time, the map path is shown again and the pin animation plays once,
	/// after which this flag and the ScoreDisplay flag are both cleared.
	/// </summary>
	public static bool playPinAnimation = false;
	public UITexture everyplayIconObject;
	public UIButton everyplayIconButton;
	public Texture everyplayIconOn;
	public Texture everyplayIconOff;
	/// <summary>
	/// Created in OnEnable; AnimateStars passes it the running fill counter on every frame of the
	/// animation.
	/// </summary>
	private AudioPlayerFactorPitch starfill;

	void ILocalizable.SetStrings()
	{
		string headlineString = LocalizationManager.GetFromKey("LEVELWIN_HEADER");
		// The localized header is used as a format string, with the active level's badge as
		// argument 0.
		this.headlineLabel.text = string.Format(headlineString, LevelManager.activeLevel.levelNumberBadge);
		this.descriptLabel.text = LocalizationManager.GetFromKey("LEVELWIN_DESC");
		this.shareButtonlabel.text = LocalizationManager.GetFromKey("BUTTON_SHARE");
		this.nextButtonLabel.text = LocalizationManager.GetFromKey("BUTTON_NEXT");
		this.leaderboardHeader.text = LocalizationManager.GetFromKey("LEADERBOARD_HEADER");
		this.leaderboardYou.text = LocalizationManager.GetFromKey("LEADERBOARD_YOU");
		this.leaderboardDesc.text = LocalizationManager.GetFromKey("LEADERBOARD_CONNECT_DESC");
		this.leadervoardButtonConnect.text = LocalizationManager.GetFromKey("BUTTON_CONNECT");
	}

	public void ResetConnectedPanels()
	{
		if (SocialManager.AuthedRecord())
		{
			this.connected.SetActive(true);
			this.disconnected.SetActive(false);
		}
		else
		{
			this.connected.SetActive(false);
			this.disconnected.SetActive(true);
		}
		// Tutorial mode overrides the sign-in check above and hides both panels.
		if (TutorialManager.disableOrangeBox)
		{
			this.connected.SetActive(false);
			this.disconnected.SetActive(false);
		}
	}

	public void OnEnable()
	{
		// Without an active level the method returns before any UI work, leaving the labels and
		// rows from the previous showing in place.
		if (LevelManager.activeLevel == null)
		{
			return;
		}
		NGUImap.togglePath(false);
		this.ResetConnectedPanels();
		MenuTransition.Open(base.gameObject);
		this.leaderboardHeader.gameObject.SetActive(true);
		if (Everyplay.IsRecordingSupported() && SettingsViewController.everyplayOn)
		{
			this.everyplayIconButton.transform.parent.gameObject.SetActive(true);
			// The stored toggle decides the click action. A value of 1 opens sharing directly. Any
			// other value, including a missing key (GetInt returns 0), shows a confirmation popup
			// whose confirm callback stores 1 and rewires the button to open sharing.
			if (PlayerPrefs.GetInt("EveryplayToggle") == 1)
			{
				this.everyplayIconObject.mainTexture = this.everyplayIconOn;
				this.everyplayIconButton.simpleClick = new System.Action(NGUIManager.instance.OpenEveryplayShare);
			}
			else
			{
				this.everyplayIconObject.mainTexture = this.everyplayIconOff;
				System.Action turnOnEveryplay = delegate
				{
					PlayerPrefs.SetInt("EveryplayToggle", 1);
					this.everyplayIconObject.mainTexture = this.everyplayIconOn;
					this.everyplayIconButton.simpleClick = new System.Action(NGUIManager.instance.OpenEveryplayShare);
				};
				this.everyplayIconButton.simpleClick = delegate
				{
					NGUIManager.instance.popup(LocalizationManager.GetFromKey("ENABLE_EVERYPLAY_BODY"), LocalizationManager.GetFromKey("ENABLE_EVERYPLAY_HEADER"), null, turnOnEveryplay, false, LocalizationManager.GetFromKey("ENABLE_EVERYPLAY_BUTTON"), null, false, true, 0, 0, -1, -1, false, false, -1f, false, true);
				};
			}
		}
		else if (this.everyplayIconButton != null)
		{
			this.everyplayIconButton.transform.parent.gameObject.SetActive(false);
		}
		this.starfill = (AudioPlayerFactorPitch)AudioSystem.PlayByKey("ccb_ui_StarFillingUp", false, false);
		this.scoreContainer.transform.FindChild("Scoreline").GetComponent<UILabel>().text = string.Empty + Logic.mainLogic.score;
		this.chipCoinContainer.transform.FindChild("Scoreline").GetComponent<UILabel>().text = string.Empty + Logic.mainLogic.lastLevelChipCoinsCollected;
		// At or over the goal: the first checkbox icon.
		if (Logic.mainLogic.score >= LevelManager.activeLevel.completionScoreGoal)
		{
			this.scoreContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = this.checkBoxIcons[0];
		}
		else
		{
			this.scoreContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = this.checkBoxIcons[1];
		}
		if (HudCommander.currentLevelGoalCompleted)
		{
			this.secondGoalContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = this.checkBoxIcons[0];
		}
		else
		{
			this.secondGoalContainer.transform.FindChild("checkbox").GetComponent<UITexture>().mainTexture = this.checkBoxIcons[1];
		}
		this.secondGoalContainer.transform.FindChild("secondgoal_img").GetComponent<UITexture>().mainTexture = HudCommander.currentLevelGoalImage;
		// The HUD goal text is the default, and the checks below overwrite it in order, so the
		// last match wins: a Bug level with a nonzero secondGoalPopAmount still shows targetPopped
		// over secondGoalBugsToHunt.
		string text = HudCommander.currentLevelGoalText;
		if (LevelManager.activeLevel.levelMode == LevelModes.Coingain)
		{
			text = Logic.mainLogic.lastLevelChipCoinsCollected + "/" + LevelManager.activeLevel.secondGoalCoinsAmount;
		}
		if (LevelManager.activeLevel.levelMode == LevelModes.UseChar)
		{
			text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalActivationCount;
		}
		if (LevelManager.activeLevel.levelMode == LevelModes.Crypto)
		{
			text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalCryptoglyphs;
		}
		// This tests the amount, not the mode, so when it is nonzero it overrides the Coingain,
		// UseChar and Crypto texts.
		if (LevelManager.activeLevel.secondGoalPopAmount != 0)
		{
			text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalPopAmount;
		}
		if (LevelManager.activeLevel.levelMode == LevelModes.Bug)
		{
			text = Logic.targetPopped + "/" + LevelManager.activeLevel.secondGoalBugsToHunt;
		}
		this.secondGoalContainer.transform.FindChild("Scoreline").GetComponent<UILabel>().text = text;
		// Removes rows from a previous showing; Unity defers Destroy until the end of the frame.
		foreach (Transform child in this.uiGrid.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		// Copies the level's friend list so that adding the player's entry leaves the stored
		// friendScores unchanged.
		List<FriendScoreEntry> scores = new List<FriendScoreEntry>(LevelManager.activeLevel.friendScores);
		FriendScoreEntry playerEntry = new FriendScoreEntry
		{
			score = LevelManager.activeLevel.playerScores(),
			friendname = "You",
			fbid = SocialManager.FacebookIdentifier()
		};
		scores.Add(playerEntry);
		// LINQ OrderBy is stable, so on equal scores the player's entry, added last, stays below
		// the friends.
		scores = (from x in scores
		orderby x.score descending
		select x).ToList<FriendScoreEntry>();
		for (int i = 0; i < scores.Count; i++)
		{
			GameObject row = (GameObject)UnityEngine.Object.Instantiate(this.friendScorePrefab);
			row.transform.parent = this.uiGrid.transform;
			row.transform.localScale = this.friendScorePrefab.transform.localScale;
			row.transform.FindChild("FriendName").GetComponent<UILabel>().text = scores[i].friendname;
			row.transform.FindChild("FriendName").GetComponent<UILabel>().text = scores[i].friendname;
			row.transform.FindChild("Scoreline").GetComponent<UILabel>().text = string.Empty + scores[i].score;
			// The position label is 1-based, so the top score shows 1.
			row.transform.FindChild("star_img/position").GetComponent<UILabel>().text = string.Empty + (i + 1);
			// The face component is optional; when present it receives the entry's fbid.
			FBPlayerFace face = row.transform.GetComponentInChildren<FBPlayerFace>();
			if (face != null)
			{
				face.forceID(scores[i].fbid);
			}
			UIDragScrollView dragScrollView = row.GetComponent<UIDragScrollView>();
			UIScrollView scrollView = this.uiGrid.transform.parent.GetComponent<UIScrollView>();
			// The grid is laid out again after each row is added. Each row's drag component is
			// linked to the parent scroll view so that dragging a row scrolls the list.
			this.uiGrid.GetComponent<UIGrid>().Reposition();
			if (dragScrollView != null && scrollView != null)
			{
				dragScrollView.scrollView = scrollView;
				scrollView.ResetPosition();
			}
		}
		// Runs ResetPosition again after a 0.01 s wait, on a later frame than the row destruction
		// and layout done here.
		base.StartCoroutine(this.ResetScrollView(0.01f));
		// Foreground stars start hidden, and AnimateStars reveals each one when its gauge reaches
		// full.
		for (int j = 0; j < this.stars_foreground.Length; j++)
		{
			this.stars_foreground[j].gameObject.SetActive(false);
		}
		if (TutorialManager.disableOrangeBox)
		{
			this.leaderboardHeader.gameObject.SetActive(false);
			if (this.everyplayIconButton != null)
			{
				this.everyplayIconButton.transform.parent.gameObject.SetActive(false);
			}
		}
		// Rebuilds the panel's draw calls so the new rows and the changed textures are drawn.
		base.GetComponent<UIPanel>().RebuildAllDrawCalls();
		base.GetComponent<UIPanel>().Refresh();
	}

	private IEnumerator ResetScrollView(float delay)
	{
		yield return new WaitForSeconds(delay);
		UIScrollView scrollView = this.uiGrid.transform.parent.GetComponent<UIScrollView>();
		if (scrollView != null)
		{
			scrollView.ResetPosition();
		}
		yield break;
	}

	public void OnLevelWasLoaded()
	{
		base.GetComponent<UIPanel>().RebuildAllDrawCalls();
		base.GetComponent<UIPanel>().Refresh();
	}

	public IEnumerator AnimateResultScreen(float timeDelay)
	{
		yield return new WaitForSeconds(timeDelay);
		base.animation.Play("result_screen_success");
		yield break;
	}

	public IEnumerator AnimateStars(float score, float s1, float s2, float s3)
	{
		for (int i = 0; i < this.stars.Length; i++)
		{
			this.stars[i].fillAmount = 0f;
		}
		// Counts the thresholds that are strictly exceeded. With s1=100, s2=200 and s3=300, a
		// score of 250 gives 2 and a score of exactly 200 gives 1.
		int starsAchieved = (score <= s3) ? ((score <= s2) ? ((score <= s1) ? 0 : 1) : 2) : 3;
		float[] starPct = new float[3];
		// Each star's fill is the score's fraction of its own band, clamped to 0..1. With the
		// thresholds above, a score of 250 gives 1, 1 and 0.5.
		starPct[0] = Mathf.Clamp(score / s1, 0f, 1f);
		starPct[1] = Mathf.Clamp((score - s1) / (s2 - s1), 0f, 1f);
		starPct[2] = Mathf.Clamp((score - s2) / (s3 - s2), 0f, 1f);
		// The fill of the star being animated grows by elapsed seconds each frame, so a full star
		// takes about one second.
		float counter = 0f;
		int currentStar = 0;
		bool animate = true;
		yield return new WaitForSeconds(0.5f);
		while (animate)
		{
			this.starfill.Play(counter);
			// Below its target the current star keeps filling. Once the target is reached, a full
			// star shows its foreground and a burst, then the next star starts from 0 after 0.5 s.
			// A partial star ends the animation instead.
			if (counter < starPct[currentStar])
			{
				if (currentStar >= this.stars.Length)
				{
					yield break;
				}
				counter += Time.deltaTime;
				this.stars[currentStar].fillAmount = counter;
			}
			else
			{
				// The filled sound is skipped for the first star.
				if (currentStar > 0)
				{
					AudioSystem.PlayByKey("ccb_ui_StarFilled", false, false);
				}
				if (starPct[currentStar] >= 1f)
				{
					this.stars_foreground[currentStar].gameObject.SetActive(true);
					counter = 0f;
					if (ParticleEffectManager._instance != null)
					{
						ParticleEffectManager._instance.PlayStarBurstParticleEffect(currentStar);
					}
					currentStar++;
					// There is no band after the third star; whether the loop stops here or on a
					// partial star, the fireworks after it play.
					if (currentStar > 2)
					{
						animate = false;
					}
					else
					{
						yield return new WaitForSeconds(0.5f);
					}
				}
				else
				{
					animate = false;
				}
			}
			yield return null;
		}
		if (ParticleEffectManager._instance != null)
		{
			ParticleEffectManager._instance.PlayFireWorksLevelSuccess();
		}
		yield break;
	}

	public void CancelButtonHandler()
	{
		NGUIManager.instance.LoadWorldMap();
		TutorialManager.mainManager.CheckForTutorials("map");
		this.CheckLikeAndRateUs();
	}

	public void NextButtonHandler()
	{
		// The focus node's badge must parse as an integer. Badges above 2 return to the world map,
		// while lower ones go straight on to the next premade node.
		int levelNumber = int.Parse(MapManager.focusNode.levelNumberBadge);
		if (levelNumber > 2)
		{
			NGUIManager.instance.LoadWorldMap();
			TutorialManager.mainManager.CheckForTutorials("map");
			this.CheckLikeAndRateUs();
			return;
		}
		// The next index is the last entered node's index plus 1, or 1 when no node was entered.
		// From node 0, for example, it enters premade node 1, after unlocking the MapNode found by
		// parsing that node object's name.
		int nextNodeIndex = 1;
		if (NGUImap.lastEnteredNode != null)
		{
			nextNodeIndex += NGUImap.lastEnteredNode.nodeIndex;
		}
		if (NGUImap.premadeNodes.Count > nextNodeIndex)
		{
			GameObject nodeObject = NGUImap.premadeNodes[nextNodeIndex].gameObject;
			MapNode mapNode = MapManager.MapNodes[int.Parse(nodeObject.transform.name)];
			mapNode.progressLocked = false;
			NGUImap.instance.enterWorld(nodeObject);
			return;
		}
		// With no further premade node it falls back to the map and skips the like-and-rate check
		// made on the other paths.
		NGUIManager.instance.LoadWorldMap();
		TutorialManager.mainManager.CheckForTutorials("map");
	}

	private void OnDisable()
	{
		if (SuccessLevelScreenView.playPinAnimation)
		{
			NGUImap.togglePath(true);
			ScoreDisplay.playPinAnimation = false;
			SuccessLevelScreenView.playPinAnimation = false;
			NGUImap.instance.playPinAnimation();
		}
	}

	private void CheckLikeAndRateUs()
	{
		// Runs at most once per focus node because the flag is cleared first. The like/rate screen
		// opens only while liking or rating is still outstanding.
		if (MapManager.focusNode.likeAndRate)
		{
			MapManager.focusNode.likeAndRate = false;
			if (!LikeAndRateUsScreen.liked || !LikeAndRateUsScreen.rated)
			{
				MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.LikeRateUs, "Screen - LikeRateUs");
			}
		}
	}
}
