/*
 * Runs the pro-weapon buttons for the three characters keyed alp, clock and prim, sharing token
 * counts and charge states in static dictionaries mirrored to PlayerPrefs. OnEnable loads the
 * saved count, builds the localized purchase offer and wires the button either to tapToCharge or
 * to the offer. Charging spends one token and marks the weapon active, which makes proWeaponPower
 * return a nonzero multiplier; discharging refunds it and saves a disabled flag so the next
 * OnEnable does not charge again. Buying adds three tokens, and winTokens and cancelTokenspent
 * change counts from outside any instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerWeapCharacter : MonoBehaviour {
	//Dictionary to store active charge up states, one entry for each of the three characters
	public static Dictionary<string,bool> chargeActivation = new Dictionary<string, bool>{ {"alp", false}, {"clock", false}, {"prim", false} };
	
	//Dictionary to store tokens gained
	public static Dictionary<string,int> chargeTokens = new Dictionary<string, int>();


	//List of PowerWeapCharacters
	public static List<PowerWeapCharacter> instanceList = new List<PowerWeapCharacter>();

	public UITexture checkmark;

	
	private UIButton chargeButton;				// The Button
	
	public string charKey;						// ID for the power character, may it be Charlie, Professor, ALP, etc.


	// Container for the callbacks
	private string queryHeader;
	private string queryDescription;
	private Action chargeAction;

	
	// True if tokens can be cancelled
	public static bool tokensCanBeCancelled;

	// Method to fetch the current powerWeapon used by a character
	public static string weaponForCharacter(string character)
	{
		switch(character)
		{
			case "alp":			return "pro_hammer";
			case "clock":		return "pro_timebomb";
			case "prim":		return "pro_atoms";
			default: 			return string.Empty;
		}
	}

	private void Awake()
	{
		instanceList.Add(this);
	}
	// Method to fetch the current power of the pro weapon. Used by the characters as a multiplier
	public static int proWeaponPower(string characterClass)
	{
		// If the dictionary does not contain this key, the player has no proweapon (yet)
		if(chargeActivation.ContainsKey(characterClass) == false)
		{
			return 0;	
		}
		
		if(chargeActivation[characterClass] == false)
		{
			return 0;
		}
		// The upgrade multiplier is scaled by 100 and floored, so 1.257 gives 125.
		return Mathf.FloorToInt(UpgradesManager.upgradeMultiplier[PowerWeapCharacter.weaponForCharacter(characterClass)] * 100);
	}
	
	
	private string GetQueryForWeaponType(string character)
	{
		switch(character)
		{
			case "alp": 			
			{
				return "ALP_PRO_WEAPON_";
			}
			case "clock":
			{
				return "CLOCK_PRO_WEAPON_";
			}
			case "prim":
			{
				return "PRIM_PRO_WEAPON_";
			}
			default:
			{	
				return string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Passed as the button texture index of the purchase confirmation popup; an unknown key logs
	/// and gives -1.
	/// </summary>
	public static int GetButtonIndexForWeaponType(string character)
	{
		switch(character)
		{
			case "alp": 			
			{
				return  2;
			}
			case "clock":
			{
				return 3;
			}
			case "prim":
			{
				return 4;
			}
			default:
			{	
				print("AN INVALID CHARACTERKEY WAS USED");
				return -1;
			}
		}
	}


	public void OnEnable()
	{
		tokensCanBeCancelled = true;
		chargeButton = GetComponent<UIButton>();
		chargeButton.defaultColor = Color.gray;
		// Clears activation before Charge below, so each OnEnable decides the state afresh.
		chargeActivation[charKey] = false;
	
	
		// Both early returns leave the count unloaded and the buttons unwired.
		if(UpgradesManager.netrinoPackPrices.ContainsKey(weaponForCharacter(charKey)) == false)
		{
			Debug.LogWarning("PowerWeap dont know the upgrade prices...");
			return;
		}

		if(LevelManager.activeLevel == null)
		{
			return;
		}

		// A missing key reads as 0.
		chargeTokens[charKey] = PlayerPrefs.GetInt("proweapontokens_" + charKey);

		int price = UpgradesManager.netrinoPackPrices[weaponForCharacter(charKey)];

		string baseQuery = GetQueryForWeaponType(charKey);

		queryHeader = baseQuery + "PURCHASE";
		queryDescription = baseQuery + "DESC";

		queryHeader = LocalizationManager.GetFromKey(queryHeader);
		// The description format receives the pack quantity as {0} and the price as {1}.
		queryDescription = string.Format(LocalizationManager.GetFromKey(queryDescription),UpgradesManager.weaponQuantity[weaponForCharacter(charKey)],UpgradesManager.netrinoPackPrices[weaponForCharacter(charKey)]);


		refreshLabels();
		UpdateCheckmark();


		int buttonTextureIndex = GetButtonIndexForWeaponType(charKey);
		// Runs as the offer's confirm callback and does nothing unless RemoveNetrinos succeeds; it
		// then adds three tokens, saves them, clears the disabled flag, rewires the button to
		// tapToCharge and calls it, which charges when the weapon is inactive.
		chargeAction = () => {
			if(Statistics.globalStats.RemoveNetrinos(price, true) == true)
			{
				chargeTokens[charKey] += 3;
				Debug.Log("Chargeup");
				AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished",false,false);
				PlayerPrefs.SetInt("proweapontokens_" + charKey, chargeTokens[charKey]);

				if(PlayerPrefs.HasKey("proweapon_" + charKey + "_disabled") == true)
				{
					PlayerPrefs.DeleteKey("proweapon_" + charKey + "_disabled");
				}

				refreshLabels();
				chargeButton.defaultColor = Color.white;
				chargeButton.simpleClick = tapToCharge;

				string header = LocalizationManager.GetFromKey("BOUGHT_PROWEAPONS_HEADER");
				string body = LocalizationManager.GetFromKey(CharacterInfoScreen.GetPurchaseKeyFromClass(charKey));
				NGUIManager.instance.popup(body, header, CharacterInfoScreen.instance.GetProWeaponTextureFromClass(charKey), null, false, "Ok!", null, true, true, (int)FontsManager.FontID.ShadowBlue, (int)FontsManager.FontID.Belwe28, buttonTextureIndex);
				tapToCharge();
				
				NGUIManager.returnToPage(7,"Screen - Map");
			}
		};

		// Opens the offer popup with chargeAction as its confirm callback and the price as button
		// text.
		Action buyMore = delegate {
			Texture t = Resources.Load ("coreicons/Core_Illustration_Power_"+charKey) as Texture;
			NGUIManager.instance.popup(queryDescription, queryHeader, t, chargeAction, false, "" + price, null, true, true, (int)FontsManager.FontID.ShadowBlue, (int)FontsManager.FontID.Helvet22,-1, (int)FontsManager.FontID.Helvet22);  
		};

		UIButton buyMoreButton = (transform.FindChild("BuyMore") as Transform).GetComponent<UIButton>();
		buyMoreButton.simpleClick = buyMore;

		// A weapon charges on enable unless its disabled key holds the string true, which Decharge
		// writes.
		bool startCharged = true;
		if(PlayerPrefs.HasKey("proweapon_" + charKey + "_disabled") == true && PlayerPrefs.GetString("proweapon_" + charKey + "_disabled") == "true")
		{
			startCharged = false;
		}
		// With tokens the button toggles the charge; without, it opens the offer.
		if(chargeTokens[charKey] > 0)
		{
			chargeButton.defaultColor = Color.white;
			chargeButton.onClick.Clear();
			chargeButton.simpleClick = tapToCharge;

			if(startCharged == true)
			{
				Charge();
			}
			UpdateCheckmark();
		}
		else
		{

			chargeButton.onClick.Clear();
			chargeButton.simpleClick = buyMore;

		}

	
	}
	
	
	
	// Call to add tokens
	public static void winTokens(string key, int qty)
	{
		// Maps a weapon key back to its character key, the inverse of weaponForCharacter; an
		// unrecognized key stays empty.
		string proWeaponKey = string.Empty;

		switch(key)
		{
			case "pro_hammer":
			{
				proWeaponKey = "alp";
				break;
			}
			case "pro_timebomb":
			{
				proWeaponKey = "clock";
				break;
			}
			case "pro_atoms":
			{
				proWeaponKey = "prim";
				break;
			}
		}	
		
		// is the tokenscore declared?
		if(chargeTokens.ContainsKey(proWeaponKey) == false)
		{
			chargeTokens[proWeaponKey] = PlayerPrefs.GetInt("proweapontokens_" + proWeaponKey);
		}


		chargeTokens[proWeaponKey] += qty;
		AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished",false,false);
		PlayerPrefs.SetInt("proweapontokens_" + proWeaponKey, chargeTokens[proWeaponKey]);
		// Clearing the flag lets the next OnEnable charge automatically.
		if(PlayerPrefs.HasKey("proweapon_" + proWeaponKey + "_disabled") == true)
		{
			PlayerPrefs.DeleteKey("proweapon_" + proWeaponKey + "_disabled");
		}
		
		
		
	}
	
	public static void cancelTokenspent()
	{
		if(tokensCanBeCancelled == false)
		{
			return;
		}
		
		if(chargeActivation == null)
		{
			return;	
		}
		
		// Refunds one token to each active character and deactivates it; labels and checkmarks are
		// not refreshed here.
		string[] characters = new string[]{"alp","prim","clock"};
		
		foreach(string charFromList in characters)
		{
			if(chargeActivation[charFromList] == true)
			{

				chargeTokens[charFromList] ++;
				
				PlayerPrefs.SetInt("proweapontokens_" + charFromList, chargeTokens[charFromList]);
				chargeActivation[charFromList] = false;
			}
		}
	}
	
	
	
	
	

//	Updates the TokenLabel
	private void refreshLabels()
	{
		
		// Adds a zero entry when none exists; the BuyMore texture shows only with no tokens and no
		// active charge.
		if(chargeTokens.ContainsKey(charKey) == false)
		{
			chargeTokens.Add(charKey, 0);
		}
		
		UILabel tokenLabel = GetComponentInChildren<UILabel>();
		tokenLabel.text = "" + chargeTokens[charKey];
		
		UITexture buymore = (transform.FindChild("BuyMore") as Transform).GetComponent<UITexture>();
		buymore.enabled = chargeTokens[charKey] <= 0;
		if(chargeActivation[charKey] == true)
		{
			buymore.enabled = false;
		}
	}
	
	public void tapToCharge()
	{

		// Three cases: no tokens and inactive opens a purchase popup with {1} and {2} filled by
		// hand as price and three; active refunds via Decharge; otherwise a token is spent.
		if(chargeTokens[charKey] == 0 && !chargeActivation[charKey])
		{
			int price = UpgradesManager.netrinoPackPrices[weaponForCharacter(charKey)];

			string description = LocalizationManager.GetFromKey(queryDescription).Replace("{1}",price.ToString()).Replace("{2}","3");
			NGUIManager.instance.popup(description, LocalizationManager.GetFromKey(queryHeader) , null, chargeAction, false, "Ok!",null,false,true,0,(int)FontsManager.FontID.Helvet22);
		}
		else if(chargeActivation[charKey] == true)
		{
			Decharge();
		}
		else
		{
			AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished",false,false);
			Charge();
		}
		UpdateCheckmark();
		
	}
	
	private void Charge()
	{
		chargeButton.defaultColor = Color.white;
		
		chargeActivation[charKey] = true;
		// Spends one token; OnEnable calls this only with a positive count, tapToCharge only with
		// a nonzero one.
		chargeTokens[charKey] --;
		
		PlayerPrefs.SetInt("proweapontokens_" + charKey, chargeTokens[charKey]);

		refreshLabels();

		checkAchievement();

		if(PlayerPrefs.HasKey("proweapon_" + charKey + "_disabled") == true)
		{
			PlayerPrefs.DeleteKey("proweapon_" + charKey + "_disabled");
		}
	}

	private void checkAchievement()
	{
		// Reports 3 to the achievement only while all three weapons are active at once.
		if(chargeActivation["alp"] && chargeActivation["clock"] && chargeActivation["prim"])
		{
			AchievementManager.instance.trackStatic("proweapons_characters",3);
		}
	}
	

	private void Decharge()
	{
		chargeButton.defaultColor = Color.white;
		chargeActivation[charKey] = false;
		chargeTokens[charKey] ++;

		PlayerPrefs.SetInt("proweapontokens_" + charKey, chargeTokens[charKey]);
		AudioSystem.PlayByKey("ccb_ui_UpgradeCharacter_Finished",false,false);
		
		refreshLabels();
		// The stored flag stops OnEnable from charging this weapon again until a purchase,
		// winTokens or Charge clears it.
		PlayerPrefs.SetString("proweapon_" + charKey + "_disabled","true");
	}
	
	void UpdateCheckmark()
	{
		if(checkmark != null)
		{
			// An unassigned checkmark is skipped; otherwise it shows the charge state.
			checkmark.enabled = chargeActivation[charKey];
		}
	}
	
	
	
}
