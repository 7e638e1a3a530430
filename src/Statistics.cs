/*
 * Keeps the player's coins, netrinos (stored under "Qbucks"), score history and timestamp in
 * PlayerPrefs, and reaches lives through LivesManager, all behind one scene instance published in
 * the static globalStats. Every getter reads PlayerPrefs again, so each add or remove is a read,
 * modify and write of one key, usually followed by a header bar refresh. Spending and netrino
 * paths also call Logic.pushCurrency. When coins fall short, RemoveCoins shows a popup offering
 * netrinos for the deficit and runs the caller's action only if that purchase succeeds. Once the
 * coin doubler flag is set, it doubles every AddCoins amount.
 */
using UnityEngine;
using System;
using System.Collections;

public class Statistics : MonoBehaviour
{
	public static bool readyToPlay;
	
	/// <summary>
	/// The first instance to wake registers here. Static members such as activateCoinDoubler go
	/// through it, so one instance must have woken first.
	/// </summary>
	public static Statistics globalStats;
	
	public static bool coinDoubler;
	
	public Texture[] popupPics;
	
	public void Awake()
	{
		// This runs before the duplicate check, so every instance's Awake calls it, not only the
		// registered one.
		LivesManager.initiate();
		if(globalStats != null && globalStats != this){
			return;
		}
		
		globalStats = this;
		
		if(NGUIManager.instance != null){
			NGUIManager.instance.toggleHeaderBar(true, true);
		}
		
		// A missing key reads as 0, so only a stored 1 turns the doubler on.
		coinDoubler = PlayerPrefs.GetInt("CoinDoubler") == 1;
		flushNotifications();
	}
	
	public static void activateCoinDoubler(){
		
		// Returning early keeps the flag one-way and stops the save request from being sent twice.
		if(coinDoubler){
			return;
		}
		coinDoubler = true;
		PlayerPrefs.SetInt("CoinDoubler", 1);
		
		globalStats.StartCoroutine(globalStats.saveDoubler());
	}
	
	/// <summary>
	/// Posts the device identifier to the backend save endpoint, with the version number appended
	/// to the path. It waits for completion but ignores the response.
	/// </summary>
	IEnumerator saveDoubler(){
		
		WWWForm form = new WWWForm();
		form.AddField("device", SystemInfo.deviceUniqueIdentifier);
		    
		WWW request = new WWW("http://api.backend.example/device_save/"+CDNManager.versionNumber, form);
        yield return request;
		
	}
	
	public static void Reset()
	{
		// Wipes every key, including score totals and the timestamp, then seeds the starting
		// values: 75 netrinos, full lives and default audio toggles.
		PlayerPrefs.DeleteAll();

		PlayerPrefs.SetInt("Qbucks", 75);
        PlayerPrefs.SetInt("Lives", Tuner.TotalLives);
		
        PlayerPrefs.SetInt("fb_login_rewarded", 0);
		
        PlayerPrefs.SetInt("MusicToggle", 1);
        PlayerPrefs.SetInt("SoundToggle", 1);
        PlayerPrefs.SetInt("EveryplayToggle", 1);
        PlayerPrefs.SetInt("FacecamToggle", 0);
	}

	public int TotalGamesPlayed()
	{
		return PlayerPrefs.GetInt("TotalGames");
	}

	public int GetHighscore()
	{
		return PlayerPrefs.GetInt("HighScore");
	}

	public int GetAverageScore()
	{
		// Integer division: 250 total over 3 games gives 83. With zero games the result is 0
		// instead of a division by zero.
		int total = PlayerPrefs.GetInt("TotalScore");
		int games = PlayerPrefs.GetInt("TotalGames");

		if(games > 0)
		{
			return total / games;
		}
		return 0;
	}

	public int AddCoins(int val, bool alert = false)
	{
		// Doubling happens first, so the level counter, the stored balance and the return value
		// all include it: 5 becomes 10.
		if (coinDoubler) val = val + val;
		Logic.mainLogic.lastLevelChipCoinsCollected += val;
		Debug.Log("ADd "+val);
		PlayerPrefs.SetInt("Coins", val + GetCoins());
		
		// Progress grows by one per call, whatever the amount.
		AchievementManager.instance.trackProgress("Chipcoins", 1);
		

		if (alert)
		{
			GA.API.Design.NewEvent("chipcoins:gained", (float)val);
			AudioSystem.PlayByKey("teltevan_ui_Buy");
			NGUIManager.instance.toggleHeaderBar(true,true);
		}else{
			AudioSystem.PlayByKey("teltevan_ui_ChipCoin");	
		}

		return val;
	}

	public int GetCoins()
	{
        return PlayerPrefs.GetInt("Coins");
	}

	/// <summary>
	/// Returns true only when the balance covered val and was deducted at once. When short, it
	/// returns false and resultAction runs later, only if the popup's netrino purchase succeeds.
	/// </summary>
	public bool RemoveCoins(int val, bool warning = false, Action resultAction = null)
	{
		bool result = true;
		int totalCoins = GetCoins();
		Debug.Log("COINS " + totalCoins + " vs " + val);
		
		if(totalCoins >= val)
		{
			totalCoins -= val;
			PlayerPrefs.SetInt("Coins", totalCoins);
		}
		else
		{
			result = false;
			
			// Only the deficit is priced: with a balance of 20 and val 50, hcCost receives 30.
			int netrinoPrice = EconomicsManager.hcCost(val-totalCoins);
			
			Action buyAction = () => {
				if(RemoveNetrinos(netrinoPrice, true)){
					totalCoins = 0;
					// On success the whole remaining balance is used up, and netrinos paid for the
					// rest.
					PlayerPrefs.SetInt("Coins", 0);
					
					if(resultAction!=null){
						resultAction();
					}
					
					NGUIManager.instance.toggleHeaderBar(true,true);
				}
				
				return;
			};
			
			string header = LocalizationManager.GetFromKey("SPEND_NETRINOES_INSTEAD_HEADER");
			string message = string.Format(LocalizationManager.GetFromKey("SPEND_NETRINOES_INSTEAD_BODY"), val-totalCoins, netrinoPrice);
			
			NGUIManager.instance.popup(message, header, null, buyAction, false, netrinoPrice.ToString(), null, false, true, 0, 1, -1, 1);
			
		}
		
		// Runs on both branches, before the popup is answered.
		Logic.pushCurrency();
		NGUIManager.instance.toggleHeaderBar(true,true);
		return result;
	}
	
	public static int ConvertFromChipcoinsToNetrinos(int chipcoins){
		// Rounds up: 60 gives 1, 61 gives 2, 0 gives 0.
		return Mathf.CeilToInt(chipcoins / 60f);	// add 1 more netrinos for each 60 chipcoins
	}

	public void AddNetrinos(int gems)
	{
		PlayerPrefs.SetInt("Qbucks", gems + GetNetrinos());
		GA.API.Design.NewEvent("netrinos:buy", (float)gems);
		AudioSystem.PlayByKey("teltevan_ui_Buy");
		NGUIManager.instance.toggleHeaderBar(true,true);
		
		Logic.pushCurrency();
	}

	public int GetNetrinos()
	{
        return PlayerPrefs.GetInt("Qbucks");
	}

    public void purchaseFullLife()
    {
        LivesManager.fullLife();
        NGUIManager.instance.closeScreen();
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Store, "Screen - Map");
        // Needs at least one entry in popupPics. Pressing Ok loads the world map.
        NGUIManager.instance.popup(LocalizationManager.GetFromKey("LIVES_RESTORED_SUCCESS"), "Hey!" ,popupPics[0],()=>{ NGUIManager.instance.LoadWorldMap(); },false,"Ok!");
		AudioSystem.PlayByKey("teltevan_ui_Buy");
    }

    public bool purchaseCoinsForGems(int coins, int gems)
    {
		// Netrinos are deducted first. Coins, still subject to the doubler, are added only when
		// that succeeds, and warning is false so no pack is offered.
		if(globalStats.RemoveNetrinos(gems, false)){
			globalStats.AddCoins(coins, false);
			
			MenuManager.mainMenuManager.showPopup(MenuManager.Popup.Confirm, "You have converted " + gems + " into " + coins + " coins.", false);
			GA.API.Design.NewEvent("hc:buycoins", (float)gems);
			Logic.pushCurrency();
			
			return true;
		}

		AudioSystem.PlayByKey("");
		
		return false;
    }

	public bool RemoveNetrinos(int val, bool warning = false)
	{
		bool result = true;
		int totalGems = GetNetrinos();
		// Nothing is deducted unless the whole amount is available. With warning set, the pack
		// offer covers the gap: 10 held against 25 needed offers 15.
		if(totalGems >= val)
		{
			totalGems -= val;
			PlayerPrefs.SetInt("Qbucks", totalGems);
		}
		else
		{
			result = false;
			AudioSystem.PlayByKey("");
			if (warning && OutOfNetrinosHandler.instance != null)
			{
				OutOfNetrinosHandler.instance.ShowNetrinoPack(val - totalGems);
			}
		}
		
		NGUIManager.instance.toggleHeaderBar(true, true);
		
		Logic.pushCurrency();
		return result;
	}

    public static void flushNotifications()
    {
    }


    void OnApplicationFocus(bool focus)
    {
        if(focus)
        {
            flushNotifications();
        }
    }

	public int GetLives()
	{
        return LivesManager.playerLives();
	}

	public bool AddLife(int qty = 1)
	{
		LivesManager.gainLife(false);
		return LivesManager.lifemeterFull();
	}

	public bool RemoveLife()
	{
		// Lives are only taken while above zero, so this never drives them negative.
		bool returns = LivesManager.playerLives() > 0;
		if(returns){
			LivesManager.looseLife();
		}
		return returns;
	}

	public void SetTimestamp()
	{
		DateTime dt = DateTime.Now;
		// Seconds since the start of the year, local time: day 2 at 01:00:05 gives 2*86400+3600+5
		// = 176405.
		int timestamp = dt.DayOfYear * 86400 + dt.Hour * 3600 + dt.Minute * 60 + dt.Second;

		PlayerPrefs.SetInt("Timestamp", timestamp);
	}

	public int GetTimestamp()
	{
		return PlayerPrefs.GetInt("Timestamp");
	}

	public int SinceLastTimestamp()
	{
		DateTime dt = DateTime.Now;
		int timestamp = dt.DayOfYear * 86400 + dt.Hour * 3600 + dt.Minute * 60 + dt.Second;

		int lastTimestamp = GetTimestamp();

		// The stored value reads 0 if SetTimestamp has never run.
		return timestamp - lastTimestamp;
	}

	public bool AddScore(int score)
	{
		int highscore = GetHighscore();
		
		bool newHighscore = false;

		// Only a strictly greater score replaces the high score. The totals below grow on every
		// call and feed GetAverageScore.
		if(score > highscore)
		{
			newHighscore = true;
			PlayerPrefs.SetInt("HighScore", score);
		}

        int totalGames = PlayerPrefs.GetInt("TotalGames");
		int totalScore = PlayerPrefs.GetInt("TotalScore");

		totalScore += score;
		totalGames++;
		
		PlayerPrefs.SetInt("TotalScore", totalScore);
        PlayerPrefs.SetInt("TotalGames", totalGames);
        
        return newHighscore;
	}
}
