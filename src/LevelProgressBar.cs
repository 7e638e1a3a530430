using UnityEngine;

/// <summary>
/// Works out the star count from the score against three goals in a row, and flashes a message when
/// the count changes.
/// </summary>
public class LevelProgressBar : MonoBehaviour {
	
	public Rect lifeBarRect;
	public Rect lifeBarLabelRect;
	public Rect lifeBarBackgroundRect;
	public Texture2D lifeBarBackground;
	public Texture2D lifeBar;

	public Texture2D lifeBar_2star;
	public Texture2D lifeBar_3star;

	public int starsReached;
	public int starsInformed;

	float percentage;
	float percentage_two;
	float percentage_three;
	float completionGoal;
	float completionGoal_two;
	float completionGoal_three;


	public static LevelProgressBar instance;
	
	void Start () {
		instance = this;
	}

	public void calcStars () {
		// The running score is used only in the Game menu state; other states use the final score.
		float score = Logic.mainLogic.runningScoreFloat;
		if(MenuManager.mainMenuManager.menuState != (int)MenuManager.States.Game)
			score = Logic.mainLogic.score;

		// Each star's goal is measured on the score left over after the earlier goals. For
		// example, goals 100/150/200 (steps 100/50/50) with a score of 170 give star 2 with 20/50
		// of the third bar.
		completionGoal = LevelManager.activeLevel.completionScoreGoal;
		completionGoal_two = LevelManager.activeLevel.completionScoreTwoStar - completionGoal;
		completionGoal_three = LevelManager.activeLevel.completionScoreThreeStar - LevelManager.activeLevel.completionScoreTwoStar;
		percentage = (score/completionGoal);
		percentage_two = 0;
		percentage_three = 0;
		// A score at or over a goal earns the star. starsReached is never lowered here.
		if(percentage >= 1) {
			percentage = 1;
			starsReached = 1;
			percentage_two = (score-completionGoal)/completionGoal_two;
		}
		if(percentage_two >= 1) {
			percentage_two = 1;
			starsReached = 2;
			percentage_three = (score-completionGoal-completionGoal_two)/completionGoal_three;
		}
		if(percentage_three >= 1) {
			percentage_three = 1;
			starsReached = 3;
		}

		// Flashes only when the star count changes, so each message appears once.
		if(starsReached != starsInformed) {
			starsInformed = starsReached;
			switch(starsReached) {
			case 1:
				ScoreFlash.Push("LEVEL GOAL REACHED!");
				break;
			case 2:
				ScoreFlash.Push("SECOND STAR!!");
				break;
			case 3: 
				ScoreFlash.Push("THREE STARS!!");
				break;
			}
		}
	}
}
