/*
 * Fills a near-failure screen when enabled: the current score and the second level goal, each with
 * a met or unmet checkmark, plus an offer of more time or more moves, picked by the active level's
 * limit type. SetStrings writes the offer text. BuyMoreTime asks for confirmation and, once
 * netrinos are removed, restores time or turns and returns to play. QuitButtonCallback confirms
 * quitting, saves the score and ends the game. The static levelFailCount feeds every price lookup.
 */
using UnityEngine;

public class AboutToLooseView : MonoBehaviour, ILocalizable {
	public static AboutToLooseView instance;

	public UILabel headline;
	public UILabel descHeader;
	public UILabel scoreMeter;
	public UILabel secondGoalMeter;
	public UITexture secondGoalIcon;
	public UITexture scoreCheckMark;
	public UITexture secondGoalCheckMark;
	public UILabel quitButtonLabel;
	public UILabel backToGameButtonLabel;
	/// <summary>
	/// Index 0 marks a goal met, index 1 unmet.
	/// </summary>
	public Texture[] checkMarks;
	/// <summary>
	/// Index 0 illustrates the buy popup, index 1 the quit popup.
	/// </summary>
	public Texture[] popupsPics;

	/// <summary>
	/// Passed unchanged to the price lookups; nothing in this class changes it.
	/// </summary>
	public static int levelFailCount = -1;

	void ILocalizable.SetStrings() {
		headline.text = LocalizationManager.GetFromKey("ALMOSTFAIL_HEADER");
		quitButtonLabel.text = LocalizationManager.GetFromKey("BUTTON_QUIT");
		if (LevelManager.activeLevel.levelLimit == LevelLimits.Timelimit) {
			descHeader.text = LocalizationManager.GetFromKey("ALMOSTFAIL_DESC") + "\n" + string.Format(LocalizationManager.GetFromKey("ALMOSTFAIL_MORETIME_OFFER"), Economy.GetTimePrice(levelFailCount), Economy.moreTimeCount);
			backToGameButtonLabel.text = LocalizationManager.GetFromKey("BUTTON_MORETIME");
		} else {
			descHeader.text = LocalizationManager.GetFromKey("ALMOSTFAIL_DESC") + "\n" + string.Format(LocalizationManager.GetFromKey("ALMOSTFAIL_MOREMOVES_OFFER"), Economy.GetMovesPrice(levelFailCount), Economy.moreMovesCount);
			backToGameButtonLabel.text = LocalizationManager.GetFromKey("BUTTON_MOREMOVES");
		}
	}

	public void OnEnable() {
		// With no running logic or level, the screen is left unfilled and instance keeps its
		// previous value.
		if (Logic.mainLogic == null || LevelManager.activeLevel == null) {
			return;
		}
		instance = this;

		scoreMeter.text = "" + Logic.mainLogic.score;
		if (HudCommander.currentLevelGoalCompleted)
			secondGoalCheckMark.mainTexture = checkMarks[0];
		else {
			secondGoalCheckMark.mainTexture = checkMarks[1];
		}

		// Strictly greater: a score equal to the goal gets the unmet mark.
		if (Logic.mainLogic.score > LevelManager.activeLevel.completionScoreGoal)
			scoreCheckMark.mainTexture = checkMarks[0];
		else {
			scoreCheckMark.mainTexture = checkMarks[1];
		}

		secondGoalIcon.mainTexture = HudCommander.currentLevelGoalImage;
		secondGoalMeter.text = HudCommander.currentLevelGoalText;	
		NGUIManager.instance.toggleHeaderBar(true, false);
		MenuTransition.Open(gameObject);
	}

	public void BuyMoreTime() {
		// Both branches overwrite this, so the starting 3 is never used.
		int timePrice = 3;
		string popupHeader = "";
		string popupMessage = "";

		if (LevelManager.activeLevel.levelLimit == LevelLimits.Timelimit) {
			popupHeader = LocalizationManager.GetFromKey("BUY_TIME_HEADER");
			// Arguments are amount then price, the reverse of the order SetStrings passes.
			popupMessage = string.Format(LocalizationManager.GetFromKey("BUY_TIME_DESC"), Economy.moreTimeCount, Economy.GetTimePrice(levelFailCount));
			timePrice = Economy.GetTimePrice(levelFailCount);
		}
		else {
			popupHeader = LocalizationManager.GetFromKey("BUY_MOVES_HEADER");
			popupMessage = string.Format(LocalizationManager.GetFromKey("BUY_MOVES_DESC"), Economy.moreMovesCount, Economy.GetMovesPrice(levelFailCount));
			timePrice = Economy.GetMovesPrice(levelFailCount);
		}
		//This sets the cost.
		NGUIManager.instance.popup(popupMessage, popupHeader, popupsPics[0], delegate {
			// The closure captures timePrice; if the removal returns false, the callback does
			// nothing further.
			if (Statistics.globalStats.RemoveNetrinos(timePrice, true)) {
				NGUIManager.instance.closeScreen();
				// Assigns the bought amount outright instead of adding it to what remains.
				if (LevelManager.activeLevel.levelLimit == LevelLimits.Timelimit)
					GameTimer.mainTimer.timeTotal = Economy.moreTimeCount;
				else
					GameModeManager.turnsLeft = Economy.moreMovesCount;
				GameStateManager.state = GameState.PLAY;
				GameTimer.mainTimer.prepareTimer();
				gameObject.SetActive(false);
				AudioSystem.PlayByKey("ccb_ui_Buy");
				NGUIManager.instance.toggleHeaderBar(false, true);
			}
		}, okButtonText:timePrice.ToString(), cancelCallback:delegate {
			NGUIManager.instance.closePopup();
		});
		
	}

	public void QuitButtonCallback() {
		NGUIManager.instance.popup(LocalizationManager.GetFromKey("REALLYQUIT_DESC"), LocalizationManager.GetFromKey("REALLYQUIT_HEADER"), popupsPics[1], delegate {
			LevelGoalHint.Instance.ResetPosition();
			NGUIManager.instance.closeScreen();
			// Score is copied before being zeroed, so the order of these two lines matters.
			ScoreDisplay.lastScore = Logic.mainLogic.score;
			Logic.mainLogic.score = 0;
			Logic.mainLogic.gameOver(false);
        });
	}
}
