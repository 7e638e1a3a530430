using UnityEngine;

public class LivesManager : MonoBehaviour 
{


	/// OPERATE OVER LASTSAVETIME AND LIFERELEASEDATE CAREFULLY!
	/// THEY ARE REDUNDANT BUT THEY MUST NEVER DISAGREE!

	static string lastSaveTime;
	/// <summary>
	/// Marks when the current recharge countdown started. Each write of "lastPlayString" below also
	/// sets this field to the same moment.
	/// </summary>
	static System.DateTime lifeReleaseDate;


	static int lives = -1;
	static int livesMax = 5;
	static int rechargeTime = 1800; 		// 30 minutes in seconds

	public static int playerLives()
	{
		return lives;
	}


	//	CALL ONCE AT THE BEGINNING OF THE GAME.	
	public static void initiate()
	{

		// GetInt returns 0 when the key is absent, so the HasKey check below replaces that 0 with
		// a full meter.
		lives = PlayerPrefs.GetInt("lives");

		if(PlayerPrefs.HasKey("lives") == false)
		{
			lives = livesMax;
		}

		if(PlayerPrefs.HasKey("lastPlayString"))
		{
			lastSaveTime = PlayerPrefs.GetString("lastPlayString");
			lifeReleaseDate = System.DateTime.Parse(lastSaveTime, System.Globalization.CultureInfo.InvariantCulture);
		}

		else
		{

			// With no saved timestamp, gainLife stores one and starts the clock. Without overheal
			// it clamps lives to livesMax.
			LivesManager.gainLife(false);
		}
	
	
	}

	public static string countDownText()
	{
		
		
		if(lives >= livesMax)
		{
			return string.Empty;
		}
		
		// Seconds until the next life. Example: a countdown started 1700 s ago leaves 100 s, shown
		// as "1:40".
		int secondsLeft = (int)(lifeReleaseDate - System.DateTime.Now).TotalSeconds + rechargeTime;
		
		// Check if we ought to rollover a life or two
		
		while(secondsLeft < 1)
		{
			// Each pass credits one life for a recharge period that has already elapsed, and the
			// next countdown starts where that period ended, not now.
			System.DateTime nextReleaseDate = lifeReleaseDate.AddSeconds(rechargeTime);
			secondsLeft += rechargeTime;
			LivesManager.gainLife();
			lifeReleaseDate = nextReleaseDate;
			PlayerPrefs.SetString("lastPlayString",lifeReleaseDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		
		int minutes = secondsLeft / 60;
		int seconds = secondsLeft % 60;
		return string.Empty + minutes + ":" + (seconds < 10? "0" : string.Empty) + seconds;
	}


//	METHODS OF INTEREST ---------------------------------------------------------
	public static bool lifemeterFull()
	{
		return (lives >= livesMax);
	}
	
	public static void fullLife()
	{
		lives = livesMax;
		
		PlayerPrefs.SetString("lastPlayString",System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
		PlayerPrefs.SetInt("lives", lives);
		lifeReleaseDate = System.DateTime.Now;
		
		NotificationManager.RemoveNotification("life_waited");
		
	}

	/// <summary>
	/// Gain a live, if your lives are full, it wont allow an overheal of more lives. Unless, oveheal is active.
	/// </summary>
	/// <param name='overheal'>
	/// Allows you to gain more lives than the limit (Normally will lock to limit on full).
	/// </param>
	public static void gainLife(bool overheal = false)
	{
		lives ++;
		if(lives > livesMax && overheal == false)
		{
			lives = livesMax;
		}
		
		PlayerPrefs.SetString("lastPlayString",System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
		PlayerPrefs.SetInt("lives", lives);			
		lifeReleaseDate = System.DateTime.Now;

		if(lives == livesMax)
		{
			NotificationManager.RemoveNotification("life_waited");
		}
	}
	
	public static int looseLife()
	{
		Debug.Log("Life consumed");

		// From a full meter, the countdown starts at this loss rather than at an older timestamp.
		if(livesMax == lives)
		{
			lifeReleaseDate = System.DateTime.Now;
		}
		
		lives --;
		
		PlayerPrefs.SetString("lastPlayString",lifeReleaseDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
		PlayerPrefs.SetInt("lives", lives);
		
		// The delay is (livesMax - lives + 1) periods. Example: 3 lives left gives 3 * 1800 = 5400
		// s.
		NotificationManager.SetNotification("life_waited",(double)rechargeTime * (double)(livesMax -lives + 1),"LIVES_WAITED_BODY");
		
		return lives;
	}
	
	
}
