/*
 * Loads core-upgrade data from the server into static dictionaries keyed by upgrade_key, and
 * tracks time spent away from the upgrades screen. Start registers the instance and starts
 * reloadUpgrades. Update counts seconds while the main menu is in any state other than
 * CoreUpgrades and resets the count to zero on that screen. gainBonusTrainingtime returns that
 * count.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradesManager : MonoBehaviour {
	public static UpgradesManager instance;
	private JSONNode upgradeJSON;
	public static Dictionary<string, float> upgradeMultiplier = new Dictionary<string, float>();
	public static Dictionary<string, int> upgradeCoinPrices = new Dictionary<string, int>();
	public static Dictionary<string, int> netrinosPrices = new Dictionary<string, int>();
	public static Dictionary<string, int> upgradeTime = new Dictionary<string, int>();
	public static Dictionary<string, int> netrinoPackPrices = new Dictionary<string, int>();
	public static Dictionary<string, int> chipcoinPackPrices = new Dictionary<string, int>();
	public static Dictionary<string, int> weaponQuantity = new Dictionary<string, int>();
	private void Start() {
		instance = this;
		StartCoroutine(reloadUpgrades());
	}
    private static float secondsTrainingGained = 0f;
    private void Update()
    {
	    // Nothing is counted until the main menu manager exists.
	    if (MenuManager.mainMenuManager == null) {
		    return;
	    }
        if (MenuManager.mainMenuManager.menuState != (int)MenuManager.States.CoreUpgrades)
        {
            secondsTrainingGained += Time.deltaTime;
        }
        else
        {
            secondsTrainingGained = 0.0f;
        }
    }

    public float gainBonusTrainingtime()
    {
        return secondsTrainingGained;
    }


	public IEnumerator reloadUpgrades() {
		WWW request = new WWW("http://api.game-server.example/coreupgrades/testing");
		yield return request;
		upgradeJSON = APIManager.loadFromCachefile(request, "upgrades", false);
		// The dictionaries are never cleared, so keys missing from a later response keep their
		// older values; a repeated key overwrites.
		foreach(JSONNode child in upgradeJSON["result"].Childs) {
			// stat_boost is a percentage: 25 becomes a multiplier of 0.25.
			upgradeMultiplier[child["upgrade_key"]] = child["stat_boost"].AsInt * 0.01f;
			upgradeCoinPrices[child["upgrade_key"]] = child["cost_coins"].AsInt;
			netrinosPrices[child["upgrade_key"]] = child["skip_neutrionos"].AsInt;
			upgradeTime[child["upgrade_key"]] = child["process_time"].AsInt;
			netrinoPackPrices[child["upgrade_key"]] = child["cost_neutrinos_pack"].AsInt;
			chipcoinPackPrices[child["upgrade_key"]] = child["cost_chipcoins_pack"].AsInt;
			weaponQuantity[child["upgrade_key"]] = child["pack_quantity"].AsInt;
			string subsetKey = child["subset"];
			// Supercharge entries also publish their chipcoin pack cost to
			// ChargeCharacter.superchargePrice.
			if (subsetKey == "supercharge") {
				int price = child["cost_chipcoins_pack"].AsInt;
				ChargeCharacter.superchargePrice = price;
			}
		}
	}
}
