/*
 * Runs timed research for four upgrade types and draws each type's progress as a row of dots. Each
 * instance is one dot with its own stepLevel. Only the dot whose stepLevel equals the current
 * level counts down and fills. Levels are private statics. secondsLeft, researchDone and
 * researchTime are static dictionaries keyed by type, shared by every instance and read by the
 * buttons. Levels and end timestamps live in PlayerPrefs. They are read back on Awake, OnEnable
 * and focus, and written on focus loss, disable and purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoreUpgrades : MonoBehaviour {
	private static int bonuspointsLevel = 0;
	private static int chargeneedLevel = 0;
	private static int powerdurationLevel = 0;
	private static int deploybonusLevel = 0;
	
	public int stepLevel;
	
	public string upgradeType;
	
	static public Dictionary<string, float> secondsLeft = new Dictionary<string, float>();
	/// <summary>
	/// End time of the running research in Unix seconds, cast to int for PlayerPrefs. It is 0 after
	/// a skip.
	/// </summary>
	static public Dictionary<string, int> researchDone = new Dictionary<string, int>();
	/// <summary>
	/// Full duration of the running research in seconds, used as the denominator of the dot's fill.
	/// </summary>
	static public Dictionary<string, float> researchTime = new Dictionary<string, float>();

	public long UnixTimeNow() {
		return (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
	}
	
	/// <summary>
	/// Returns the Unix time that many seconds from now. For example, seconds = 300 gives now +
	/// 300, which is used as a research end timestamp.
	/// </summary>
	public long UnixTimeDistance(int seconds){
		long unixTime = (long)((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
		unixTime += seconds;
		return unixTime;
	}

	void Awake(){
		// A missing PlayerPrefs key reads as 0. The charge level is stored under "chargeLevel".
		bonuspointsLevel = PlayerPrefs.GetInt("bonuspointsLevel");
		chargeneedLevel = PlayerPrefs.GetInt("chargeLevel");
		powerdurationLevel = PlayerPrefs.GetInt("powerdurationLevel");
		deploybonusLevel = PlayerPrefs.GetInt("deploybonusLevel");

		// The keys hold the research end time; what is left of it is the stored end less now.
		secondsLeft["bonuspoints"] = PlayerPrefs.GetInt("research_bonuspointsLevel") - UnixTimeNow();
		// With no stored end time the value is 0 minus now, a large negative number, which every
		// check here treats as no research running.
		secondsLeft["charge"] = PlayerPrefs.GetInt("research_chargeLevel") - UnixTimeNow();
		secondsLeft["powerduration"] = PlayerPrefs.GetInt("research_powerdurationLevel") - UnixTimeNow();
		secondsLeft["deploybonus"] = PlayerPrefs.GetInt("research_deploybonusLevel") - UnixTimeNow();

		// Awake keys the duration on level+1. Unity calls OnEnable after Awake, and OnEnable
		// replaces that value with the current level's time when that entry is loaded. A type
		// outside the four gets 0 so that Update's lookup finds a key.
		if(secondsLeft.ContainsKey(upgradeType)){
			if(secondsLeft[upgradeType] > 0){
				researchTime[upgradeType] = upgradetimeForUpgrade(upgradeType);
			}
		}else{
			secondsLeft[upgradeType] = 0;
		}
	}

	void OnApplicationFocus(bool focus){
		if(!gameObject.activeInHierarchy) {
			return;
		}


		// Regaining focus reloads every stored end time. Losing focus writes them back instead.
		if(focus){
			researchDone["bonuspoints"] = PlayerPrefs.GetInt("research_bonuspointsLevel");
			researchDone["charge"] = PlayerPrefs.GetInt("research_chargeLevel");
			researchDone["powerduration"] = PlayerPrefs.GetInt("research_powerdurationLevel");
			researchDone["deploybonus"] = PlayerPrefs.GetInt("research_deploybonusLevel");
		}else{
			saveResearchProgress();
		}
		int currentUpgradeLevel = myLevelValue(upgradeType);
		// Update only subtracts frame time, so after time away the current step recomputes what is
		// left from the stored end time. For example, an end of now + 40 gives 40.
		if(currentUpgradeLevel == stepLevel){
			researchDone[upgradeType] = PlayerPrefs.GetInt("research_"+upgradeType+"Level");
			float seconds = researchDone[upgradeType] - UnixTimeNow();

			secondsLeft[upgradeType] = seconds;
		}
			
		updateDots();
	}

	void OnDisable(){
		saveResearchProgress();
	}

	/// <summary>
	/// Writes only the types present in researchDone, so a type never loaded keeps its PlayerPrefs
	/// value.
	/// </summary>
	void saveResearchProgress(){
		if(researchDone.ContainsKey("bonuspoints")){
			PlayerPrefs.SetInt("research_bonuspointsLevel", researchDone["bonuspoints"]);
		}
		if(researchDone.ContainsKey("charge")){
			PlayerPrefs.SetInt("research_chargeLevel", researchDone["charge"]);
		}
		if(researchDone.ContainsKey("powerduration")){
			PlayerPrefs.SetInt("research_powerdurationLevel", researchDone["powerduration"]);
		}
		if(researchDone.ContainsKey("deploybonus")){
			PlayerPrefs.SetInt("research_deploybonusLevel", researchDone["deploybonus"]);
		}

		// Remove due notifications
		if(secondsLeft.ContainsKey("bonuspoints") && secondsLeft["bonuspoints"] <= 0){
			NotificationManager.RemoveNotification("research_bonuspoints_waited");
		}
		if(secondsLeft.ContainsKey("charge") && secondsLeft["charge"] <= 0){
			NotificationManager.RemoveNotification("research_charge_waited");
		}
		if(secondsLeft.ContainsKey("powerduration") && secondsLeft["powerduration"] <= 0){
			NotificationManager.RemoveNotification("research_powerduration_waited");
		}
		if(secondsLeft.ContainsKey("deploybonus") && secondsLeft["deploybonus"] <= 0){
			NotificationManager.RemoveNotification("research_deploybonus_waited");
		}
	}

	void OnEnable(){
		// Same resync as in OnApplicationFocus. The fill total uses the current level's key, for
		// example "charge_upgrade_3" at level 3, because the purchase already raised the level to
		// the one being researched.
		int currentUpgradeLevel = myLevelValue(upgradeType);
		if(currentUpgradeLevel == stepLevel){
			researchDone[upgradeType] = PlayerPrefs.GetInt("research_"+upgradeType+"Level");

			float seconds = researchDone[upgradeType] - UnixTimeNow();

			secondsLeft[upgradeType] = seconds;
			// Running research fills against its own level's time, once the upgrade data is loaded.
			string uKey = upgradeType+"_upgrade_"+currentUpgradeLevel;
			if(seconds > 0 && UpgradesManager.upgradeTime.ContainsKey(uKey)){
				researchTime[upgradeType] = UpgradesManager.upgradeTime[uKey];
			}
		}
		
		updateDots();
	}

	public void researchUpgrade(){
		if(secondsLeft[upgradeType] > 0){
			//Skip
			
			System.Action callOnFinish = delegate{
				// The countdown ends only if the netrinos are removed. In that case both entries
				// and the stored end time go to 0 and the finish notification is cancelled.
				if(Statistics.globalStats.RemoveNetrinos(netrinosForUpgrade(upgradeType), true)){
					secondsLeft[upgradeType] = 0;
					researchDone[upgradeType] = 0;
					// Reset stored research end time
					PlayerPrefs.SetInt("research_"+upgradeType+"Level", 0);
					AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished");

					NotificationManager.RemoveNotification("research_"+upgradeType+"_waited");
				}
			};
			
			string coinsToRemove = netrinosForUpgrade(upgradeType).ToString();
			// Show a confirmation dialog for the player
			string popupMessage = LocalizationManager.GetFromKey("RESEARCH_FINISH_HEADER");
			string popupDescription = LocalizationManager.GetFromKey("RESEARCH_FINISH_BODY");
			popupDescription = string.Format(popupDescription, coinsToRemove);
			// callOnFinish goes to the popup together with the price and the remaining seconds.
			// Nothing here calls it directly.
			NGUIManager.instance.popup(popupDescription, popupMessage, Resources.Load<Texture2D>("coreicons/Core_Illustration_SuperChargedSuits01"), callOnFinish, false, coinsToRemove, null, false, true, 5, 1, -1, 1, false, false, secondsLeft[upgradeType]);
		}else{
			
			// Store the research end timestamp in PlayerPrefs
			System.Action callOnFinish = delegate { 
				// This runs before the level increment below, so upgradetimeForUpgrade still reads
				// the level being bought. For example, charge at level 2 reads "charge_upgrade_3"
				// and then becomes level 3.
				secondsLeft[upgradeType] = upgradetimeForUpgrade(upgradeType);
				researchDone[upgradeType] = (int)UnixTimeDistance(upgradetimeForUpgrade(upgradeType));
				researchTime[upgradeType] = upgradetimeForUpgrade(upgradeType);
				// Persists the new end timestamp at once, so a restart can resume the countdown
				// from it.
				saveResearchProgress();
				switch(upgradeType){
					case "bonuspoints":
						bonuspointsLevel++;
						// A level past 10 wraps to 1: 10 becomes 11, then 1.
						if(bonuspointsLevel > 10){
							bonuspointsLevel = 1;
						}
						PlayerPrefs.SetInt("bonuspointsLevel", bonuspointsLevel);
						break;
					case "charge":
						chargeneedLevel++;
						if(chargeneedLevel > 10){
							chargeneedLevel = 1;
						}
						PlayerPrefs.SetInt("chargeLevel", chargeneedLevel);
						break;
					case "powerduration":
						powerdurationLevel++;
						if(powerdurationLevel > 10){
							powerdurationLevel = 1;
						}
						PlayerPrefs.SetInt("powerdurationLevel", powerdurationLevel);
						break;
					case "deploybonus":
						deploybonusLevel++;
						if(deploybonusLevel > 10){
							deploybonusLevel = 1;
						}
						PlayerPrefs.SetInt("deploybonusLevel", deploybonusLevel);
						break;
				}
				Debug.Log ("RESEARCH : " + upgradeType);

				// Refreshes every active sibling dot, so the previous step turns solid and the new
				// current step starts filling.
				updateDotline();
				AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished");

				// Add a local notification for when this is done
				NotificationManager.SetNotification("research_"+upgradeType+"_waited", secondsLeft[upgradeType], ("RESEARCH_"+upgradeType+"_WAITED_BODY").ToUpper());
			};
			
			// When RemoveCoins returns true the callback runs right here. It is also handed to
			// RemoveCoins itself.
			if(Statistics.globalStats.RemoveCoins(priceForUpgrade(upgradeType), true, callOnFinish)){
				callOnFinish.Invoke();
			}else{
				Debug.Log("Player can not afford (just using chipcoins)");
				
				return;
			}
		}
		
		
		
    }

	private void updateDotline(){
		// GetComponentsInChildren on the parent returns only active components and includes this
		// one.
		foreach(CoreUpgrades cu in transform.parent.GetComponentsInChildren<CoreUpgrades>()){
			cu.updateDots();
		}
	}

	private void updateDots(){
		int currentUpgradeLevel = myLevelValue(upgradeType);
		// At level 3, steps 1 and 2 show as Simple (solid), step 3 fills in Update, and steps 4
		// and up are hidden.
		GetComponent<UITexture>().enabled = currentUpgradeLevel >= stepLevel;
		if(currentUpgradeLevel > stepLevel){
			GetComponent<UITexture>().type = UIBasicSprite.Type.Simple;
		}

		// Achievements
		if(currentUpgradeLevel == stepLevel){
			// Only the current step reports, using the sum of all four levels. For example,
			// 2+3+0+1 gives 6.
			int totalUpgrades = bonuspointsLevel+chargeneedLevel+powerdurationLevel+deploybonusLevel;
			AchievementManager.instance.trackStatic("upgrades", totalUpgrades);
		}
	}
	
	void Update(){
		int currentUpgradeLevel = myLevelValue(upgradeType);
		if(currentUpgradeLevel == stepLevel){

			// Every active dot matching the current level subtracts from the same shared entry.
			if(secondsLeft[upgradeType] > 0){
				secondsLeft[upgradeType] -= UnityEngine.Time.deltaTime;
			}
			// researchTime is only set after a purchase or on Awake or enable with time left, so
			// without it there is no total to fill against.
			if(!researchTime.ContainsKey(upgradeType)){
				return;
			}
			GetComponent<UITexture>().type = UIBasicSprite.Type.Filled;
			// For example, 15 of 60 seconds left gives a fill of 0.75. At or past zero the fill is
			// 1 or just above it.
			GetComponent<UITexture>().fillAmount = 1-(secondsLeft[upgradeType]/researchTime[upgradeType]);
		}
	}

	/// <summary>
	/// Coin price of the next level. At level 10 or above it returns 0. A missing table entry logs
	/// its key and falls back to 500.
	/// </summary>
	public static int priceForUpgrade(string upgradeKey){
		string uKey = upgradeKey+"_upgrade_"+(myLevelValue(upgradeKey)+1);
		if(myLevelValue(upgradeKey)+1 >= 11){
			// This is the max price level
			return 0;
		}

		int priceInCoins = 500;

		if(UpgradesManager.upgradeCoinPrices.ContainsKey(uKey)){
			priceInCoins = UpgradesManager.upgradeCoinPrices[uKey];
		}else{
			Debug.LogError(uKey); 
		}

		return priceInCoins;
	}
	
	/// <summary>
	/// Netrino price keyed on the current level, unlike the coin price. A missing entry logs its
	/// key and falls back to 10.
	/// </summary>
	public static int netrinosForUpgrade(string upgradeKey){
		string uKey = upgradeKey+"_upgrade_"+(myLevelValue(upgradeKey));
		
		int priceInNetrinos = 10;
		
		if(UpgradesManager.netrinosPrices.ContainsKey(uKey)){
			priceInNetrinos = UpgradesManager.netrinosPrices[uKey];
		}else{
			Debug.LogError(uKey);
		}
		
		return priceInNetrinos;
	}
	
	/// <summary>
	/// Research seconds for the next level, the one being bought. A missing entry logs its key and
	/// falls back to 10.
	/// </summary>
	public static int upgradetimeForUpgrade(string upgradeKey){
		string uKey = upgradeKey+"_upgrade_"+(myLevelValue(upgradeKey)+1);

		// Default upgradetime
		int upgradetime = 10;
		
		if(UpgradesManager.upgradeTime.ContainsKey(uKey)){
			upgradetime = UpgradesManager.upgradeTime[uKey];
		}else{
			Debug.LogError(uKey);
		}
		
		return upgradetime;
	}
	
	/// <summary>
	/// Effect multiplier at the current level. A missing entry logs its key and returns 0.
	/// </summary>
	public static float percentageMultiplier(string upgradeKey){
		string uKey = upgradeKey+"_upgrade_"+(myLevelValue(upgradeKey));
		
		float multiplier = 0f;
		
		if(UpgradesManager.upgradeMultiplier.ContainsKey(uKey)){
			multiplier = UpgradesManager.upgradeMultiplier[uKey];
		}else{
			Debug.LogError(uKey);
		}
		
		return multiplier;
	}
	
	/// <summary>
	/// Unknown keys map to level 0.
	/// </summary>
	public static int myLevelValue(string key){
		switch(key){
			case "bonuspoints":
				return bonuspointsLevel;
			case "charge":
				return chargeneedLevel;
			case "powerduration":
				return powerdurationLevel;
			case "deploybonus":
				return deploybonusLevel;
		}

		return 0;
	}
}
