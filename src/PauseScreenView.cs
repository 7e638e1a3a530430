/*
 * Pause screen showing the score and check marks for the score goal and the level's second goal,
 * blocking game input while open. Input is released half a second after it closes.
 */
using UnityEngine;

public class PauseScreenView : MonoBehaviour, ILocalizable 
{
	
	#region Localization
	void ILocalizable.SetStrings()
	{
		string headlineString = LocalizationManager.GetFromKey("PAUSE_HEADER");
		// The header format gets the active level's badge number.
		headline.text = string.Format(headlineString, LevelManager.activeLevel.levelNumberBadge);
		quitButtonLabel.text = LocalizationManager.GetFromKey("BUTTON_QUIT");
		backToGameButtonLabel.text = LocalizationManager.GetFromKey("BUTTON_BACK");
	}
	#endregion
	
	#region Unity Stuff
	public void OnEnable()
	{
		// Without running logic or an active level, nothing is filled in and the blocker is not
		// enabled.
		if(Logic.mainLogic == null){ return; }
		if(LevelManager.activeLevel == null){ return; }
		
		scoreMeter.text = string.Empty + Logic.mainLogic.score;

		if (HudCommander.currentLevelGoalCompleted) { 
            // checkMarks[0] marks a met goal and checkMarks[1] an unmet one.
            secondGoalCheckMark.mainTexture = checkMarks[0]; 
        } else {
            secondGoalCheckMark.mainTexture = checkMarks[1]; 
        }

		// The score check needs a score at or over the goal.
		if(Logic.mainLogic.score >= LevelManager.activeLevel.completionScoreGoal){ 
			scoreCheckMark.mainTexture = checkMarks[0]; 
		}else{
			scoreCheckMark.mainTexture = checkMarks[1]; 
		}

        secondGoalIcon.mainTexture = HudCommander.currentLevelGoalImage;
        secondGoalMeter.text = HudCommander.currentLevelGoalText;

        MenuTransition.Open(gameObject);
		ActionBlocker.EnableBlocker();
	}
	
	private void OnDisable(){
		if(Logic.mainLogic == null){ return; }
		// Started on Logic.mainLogic because this object is being disabled and cannot run its own
		// coroutine.
		Logic.mainLogic.StartCoroutine(ActionBlocker.DisableBlockerDelay(0.5f, true));
	}
	#endregion
	
	#region Members
	public UILabel headline;
	public UILabel scoreMeter;
	public UILabel secondGoalMeter;
	public UITexture secondGoalIcon;
	public UITexture scoreCheckMark;
	public UITexture secondGoalCheckMark;
	public UILabel quitButtonLabel;
	public UILabel backToGameButtonLabel;
	public Texture[] checkMarks;
	#endregion
}
