/*
 * Turns a block-pop or combination event into points and a status message, then charges the
 * talbenia of the given color, adds the score and rechecks combinations. Other code reaches it
 * through the shared instance set in Start. With debugMode on, the last status string is drawn at
 * the bottom-right of the screen.
 */
using UnityEngine;

public class GameEventManager : MonoBehaviour 
{
	public enum ePopColor
{
	red=0,
	green=1,
	blue=2
};

	public static GameEventManager sharedEventManager;
	public bool debugMode;

	// Use this for initialization
	void Start () 
	{
		sharedEventManager = this;
		debugMode = false;
	}
	
	public static string gameStatusString = "Ready to play";
		
	/// <summary>
	/// Scores a combination event; value is the block count and color picks which talbenia gets
	/// charged.
	/// </summary>
	public void triggerOccured(eGameEvent evt, int value, int color)
	{
		int points = 0;
		switch(evt)
		{
			case eGameEvent.blockpop:
			case eGameEvent.combination:
			{
				// Sizes with no case below fall back to value squared times ten, labelled as
				// unknown. For example, 4 blocks give 160 points and 2 blocks give 40. A value of
				// 0 gives 0 points.
				points = value * value *10;
				gameStatusString = "Unknown combo (" + points + " points)";
				switch(value)
				{
					case 1:
					{
						points = 100;
						gameStatusString = "One block (" + points + " points)";
						break;
					}
					case 3:
					{
						points = 300;
						gameStatusString = "3 of a kind (" + points + " points)";
						break;
					}
					case 5:
					{
						points = 1000;
						gameStatusString = "T shape (" + points + " points)";
						break;
					}
					case 6:
					{
						points = 1800;
						gameStatusString = "6 of a kind (" + points + " points)";
						break;
					}
					case 7:
					{
						points = 2800;
						gameStatusString = "T shape (" + points + " points)";
						break;
					}
					case 8:
					{
						points = 4000;
						gameStatusString = "Diskette (" + points + " points)";
						break;
					}
					case 9:
					{
						points = 5400;
						gameStatusString = "Full house (" + points + " points)";
						break;
					}
				}
				break;
			}
		}
		
		// Any event type other than blockpop or combination leaves points at 0, so nothing is
		// charged, scored or rechecked.
		if(points > 0)
		{
			//charge the talbenia of this color
			TalbeniaHandler.mainHandler.Charge(color, value);
			Logic.mainLogic.AddScore(0, color, points, value, true);
			CombinationSecurity.checkForCombinations();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnGUI()
	{
		if(debugMode)
			GUI.Label(new Rect(Screen.width-180,Screen.height-20,180,20),gameStatusString);
	}
}
