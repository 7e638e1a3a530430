/*
 * Loads achievement definitions from a web endpoint at startup and reports them through Unity's
 * Social API when game events are tracked. Start stores the singleton and runs loadAchievements,
 * which fills the static achList and sets didLoadAchievements. Until that flag is set, or while
 * the local user is not authenticated, both tracking methods return without doing anything.
 * trackStatic completes an achievement from a single event amount, while trackProgress counts
 * amounts down across calls. Both report 100 percent and mark the entry achieved so it is not
 * reported again. LoginSocialGamecenter authenticates on demand and stores a PlayerPrefs flag that
 * makes later startups authenticate automatically.
 */
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

/// <summary>
/// Runtime state of one achievement: needsLeft starts equal to triggerAmount and is counted down
/// only by trackProgress.
/// </summary>
public class InternalAchievement
{
    public string triggerKey;
    public int triggerAmount;
    public int needsLeft;
    public string key_social;
    public bool achieved;
}

public class AchievementManager : MonoBehaviour {
	// Use this for initialization

    public static AchievementManager instance = null;

	void Start () {
		instance = this;
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		StartCoroutine(loadAchievements());
	}

	/// <summary>
	/// Set by LoginSocialGamecenter so the authentication callback opens the achievements screen
	/// once, and cleared inside that callback.
	/// </summary>
	static bool showUI = false;
	public static void LoginSocialGamecenter(){

		Debug.Log ("LoginSocialGamecenter");
		// authenticate user:
		showUI = true;
		if (Social.localUser.authenticated) {
			Social.ShowAchievementsUI ();
		} else {
			Social.localUser.Authenticate ((bool success) => {
				if(showUI)
					Social.ShowAchievementsUI ();
				showUI = false;
				
				// Stored whatever success reports; loadAchievements reads this flag on later
				// starts to authenticate without this call.
				PlayerPrefs.SetInt("GamecenterAutoAuthenticate",1);
			});
			Social.ShowAchievementsUI();
		}

	}

    public void trackStatic(string trackKey, int tracking=1)
    {
        if (didLoadAchievements == false)
            return;
        if (Social.localUser.authenticated == false)
            return;
        foreach (InternalAchievement ach in achList)
        {
            if (ach.achieved == true)
                continue;
            if (ach.triggerKey == trackKey )
            {
                // Completion here compares one amount against what is left, without decrementing
                // it: with needsLeft 5, a single call with 5 completes, but two calls with 3 never
                // do.
                if (ach.needsLeft <= tracking)
                {
                    GA.API.Design.NewEvent("achievement:" + trackKey + ":gained");
                    GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
                    Social.ReportProgress(ach.key_social, 100.0f, (bool result) => {
                        if (result)
                        {
                            Debug.Log("Reported achievement");
                        }
                        else
                            Debug.Log("Failed to report achievement");
                    });
                    ach.achieved = true;
                    
                }
                
                
            }
        }
    }

    public void trackProgress(string trackKey, int tracking = 1)
    {
        if (didLoadAchievements == false)
            return;

        if (Social.localUser.authenticated == false)
            return;
        foreach(InternalAchievement ach in achList)
        {
            if(ach.triggerKey == trackKey)
            {
                if (ach.achieved == true)
                    return;
                if (ach.needsLeft > 0)
                {
                    // Example: a triggerAmount of 10 tracked by 3 goes 10, 7, 4, 1, -2, so the
                    // fourth call reports the achievement.
                    ach.needsLeft-=tracking ;
                    if (ach.needsLeft <= 0)
                    {
                        GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
                        Social.ReportProgress(ach.key_social, 100.0f, (bool result) =>
                        {
                            if (result)
                            {
                                Debug.Log("Reported achievement");
                            }
                            else
                                Debug.Log("Failed to report achievement");
                        });
                        ach.achieved = true;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Stays false when the request fails, which keeps both tracking methods returning early.
	/// </summary>
	public static bool didLoadAchievements = false;

	public static System.Collections.IEnumerator loadAchievements(){


		if (PlayerPrefs.GetInt ("GamecenterAutoAuthenticate") == 1) {
			Social.localUser.Authenticate ((bool success) => {
			});
			if(Social.localUser.authenticated){
			Social.LoadAchievements (null);
			}
				
		}
		// The request posts the user id from SocialManager.FacebookIdentifier, and the coroutine
		// resumes once the response arrives.
		WWWForm form = new WWWForm ();
		form.AddField ("userid", SocialManager.FacebookIdentifier());
		WWW urlFetch = new WWW("http://api.example/achievements/testing",form);
		yield return urlFetch;
		
		if(!string.IsNullOrEmpty(urlFetch.error)){
			achList = new InternalAchievement[0];
			yield break;
		}
		var achJSON = APIManager.loadFromCachefile(urlFetch,"achievements",false);
		
		
		
		// Builds one entry per child of the response's data node, in the same order; each starts
		// unachieved with its full trigger amount left.
		achList = new InternalAchievement[achJSON["data"].Count];
		int index = 0;
		foreach(var ach in achJSON["data"].Childs){
			
			
			InternalAchievement achieve = new InternalAchievement ();
			achieve.triggerKey = ach["trigger_key"].Value;
			achieve.triggerAmount = ach["trigger_value"].AsInt;
			achieve.needsLeft = achieve.triggerAmount;
			achieve.key_social = ach["ios_achievement_key"].Value;
			achieve.key_social = ach["android_achievement_key"].Value;
			
			achList[index] = achieve;
			index++;
			
		}
		didLoadAchievements = true;
		
		
		
	}

    private static InternalAchievement[] achList;

    /// <summary>
    /// Only enables the default completion banner; it reports nothing.
    /// </summary>
    public static void checkForAchievements()
    {
        GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
    }
}
