/*
 * Static helpers read the current MapNode in activeLevel to pick HUD goal icons by fixed index
 * from HudCommander's levelGoalIcons. They also build the goal and limit strings. activeLevel and
 * HudCommander.instance must be set before any of them is called. Start keeps the first instance
 * and destroys the game object of any later one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {
	
	public static LevelManager instance;
	
	public static int numberOfColors;
	
	public static MapNode activeLevel;

	public GameModeManager gameMode;

	public static Texture PrimaryGoalIcon () {
		return HudCommander.instance.levelGoalIcons[3];
	}

	/// <summary>
	/// Limits other than time or turns keep "ERROR". For example, a time limit of 60 gives "60 "
	/// followed by the localized time word.
	/// </summary>
	public static string TimerString(){
		string limitText = "ERROR";

		if (activeLevel.levelLimit == LevelLimits.Timelimit) {
			limitText = activeLevel.timeLimit.ToString () + " " + LocalizationManager.GetFromKey ("GAMELIMIT_TIME");
		} else if (activeLevel.levelLimit == LevelLimits.Turnbased) {
			limitText = activeLevel.turnLimit.ToString () + " "+LocalizationManager.GetFromKey("GAMELIMIT_TURNS");
		}
		
		return limitText;
	}

	/// <summary>
	/// Icon precedence: a UseChar level returns as soon as the activation lookup is done. Otherwise
	/// the pop colour sets the icon, then Coingain overrides it, then a nonzero cryptoglyph count
	/// overrides that. Colours outside 0 to 2 keep index 11.
	/// </summary>
	public static Texture SecondaryGoalIcon () {
		Texture icon = HudCommander.instance.levelGoalIcons[11];

		if (activeLevel.secondGoalPopAmount != 0){
			icon = HudCommander.instance.levelGoalIcons[11];
			switch (activeLevel.secondGoalPopColor) {
			case 0:
				icon = HudCommander.instance.levelGoalIcons[0];
				break;
			case 1:
				icon = HudCommander.instance.levelGoalIcons[9];
				break;
			case 2:
				icon = HudCommander.instance.levelGoalIcons[10];
				break;
			default:
				break;
			}
		}

		if(activeLevel.levelMode == LevelModes.UseChar) {


			if(activeLevel.secondGoalActivation != null) {
				// An activation key not in this table leaves the pop or default icon in place.
				var ads = new Dictionary<string, int>() { {"00_E_ORANGE", 0}, { "01_PRIMER_BLUE", 1 }, {"03_OC_GREEN", 2}, {"05_BOT_PURPLE", 3}, {"any", 4}};
				
				int d;
				if(ads.TryGetValue(activeLevel.secondGoalActivation, out d)) {
					switch (d) {
					case 0:
						icon = HudCommander.instance.levelGoalIcons[4];
						break;
					case 1:
						icon = HudCommander.instance.levelGoalIcons[6];
						break;
					case 2:
						icon = HudCommander.instance.levelGoalIcons[5];
						break;
					case 3:
						icon = HudCommander.instance.levelGoalIcons[7];
						break;
					case 4:
						icon = HudCommander.instance.levelGoalIcons[16];
						break;
					}
				}
			}

			return icon;
		} else {
			Debug.Log ("ACTIVATION "+ activeLevel.secondGoalActivation );
		}

		if(activeLevel.levelMode == LevelModes.Coingain)
			icon = HudCommander.instance.levelGoalIcons[8];
		
		if(activeLevel.secondGoalCryptoglyphs != 0)
			icon = HudCommander.instance.levelGoalIcons[2];

		return icon;
	}

	public static string PrimaryGoalText () {
		return activeLevel.completionScoreGoal.ToString ();
	}

	/// <summary>
	/// Later checks override earlier ones, so a nonzero pop amount wins over any mode. An empty
	/// string is returned when nothing matches.
	/// </summary>
	public static string SecondGoalText () {
		string goalText = string.Empty;

		if (activeLevel.levelMode == LevelModes.Coingain) {
			goalText = string.Empty + activeLevel.secondGoalCoinsAmount;
		}

		if(activeLevel.levelMode == LevelModes.UseChar) {
			goalText = string.Empty + activeLevel.secondGoalActivationCount;
		}

		if (activeLevel.levelMode == LevelModes.Crypto) {
			goalText = string.Empty + activeLevel.secondGoalCryptoglyphs;
		}

		if(activeLevel.secondGoalPopAmount != 0) {
			goalText = string.Empty + activeLevel.secondGoalPopAmount;
		}

		return goalText;
	}
	

	
	void Start () {
		if (instance != null) {
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		} 
		instance = this;
	}

	/// <summary>
	/// Zero means the count was never set, so it falls back to three colours.
	/// </summary>
	public static int colorCount () {
		if (numberOfColors == 0)
			return 3;
		return numberOfColors;
	}
}
