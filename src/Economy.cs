/*
 * Keeps currency prices as static fields with built-in defaults and overwrites them from a server
 * economy JSON. Awake calls loadFromServer, which reuses the static cachedNode when it is already
 * set and otherwise downloads it in SendRequest. loadFromJSON then maps each data entry's
 * product_id onto a field and builds tiered price lists for more moves and more time.
 * GetMovesPrice and GetTimePrice pick from those lists by fail count, falling back to the single
 * prices.
 */
using System;
using Holoville.HOTween;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Economy : MonoBehaviour {
	public static Economy instance;
	public static JSONNode cachedNode;
	//defaults
	public static int moreMovesCount = 5;
	public static int moreMovesPrice = 3;
	public static int moreTimeCount = 15;
	public static int moreTimePrice = 3;
	public static int mysteryBoxPrice = 10;
	public static int facebookLoginPrize = 5000;
	public static int fullLivesPrice = 20;
	public static int openFriendGatePrice = 30;
	public static int friendGateUnlockDelay = 259200;
	public static int pointsForChipcoins = 100;
	
	public static List<JSONNode> netrinoPackList = new List<JSONNode>();
	
	public static List<int> moreMovesPriceList = new List<int>();
	public static List<int> moreTimePriceList = new List<int>();
    private void Awake()
    {
		instance = this;
		loadFromServer();
	}

	public void loadFromServer() {
		if (cachedNode == null) {
			StartCoroutine(SendRequest());
		} else {
			loadFromJSON();
		}
	}
	public IEnumerator SendRequest() {
		WWW request = new WWW("http://api.game-server.example/alleconomics");
		yield return request;
		cachedNode = APIManager.loadFromCachefile(request, "economics", false);
		loadFromJSON();
	}
	private void loadFromJSON() {
		// Without data, the defaults and previously built lists stay untouched.
		if (cachedNode == null || cachedNode["data"] == null) {
			return;
		}
		moreMovesPriceList.Clear();
		moreTimePriceList.Clear();
		// int.Parse throws on a non-numeric quantity, which stops the remaining entries from being
		// read.
		foreach(JSONNode node in cachedNode["data"].Childs) {
			switch((string)node["product_id"]) {
				case "Extra_mysterybox_1_Purchasechipcoin":
					mysteryBoxPrice = int.Parse((string)node["pay_qty"]);
					break;
				case "More_time_B":
					moreTimePrice = int.Parse((string)node["pay_qty"]);
					moreTimeCount = int.Parse((string)node["gain_qty"]);
					break;
				case "More_moves_B":
					moreMovesPrice = int.Parse((string)node["pay_qty"]);
					moreMovesCount = int.Parse((string)node["gain_qty"]);
					break;
				case "Facebook_login_prize":
					facebookLoginPrize = int.Parse((string)node["gain_qty"]);
					break;
				case "fulllives_Purchasechipcoin":
					fullLivesPrice = int.Parse((string)node["pay_qty"]);
					break;
				case "Friend_slot_1_Purchasechipcoin_B":
					openFriendGatePrice = int.Parse((string)node["pay_qty"]);
					break;
				case "Friend_gate_unlock_delay":
					friendGateUnlockDelay = int.Parse((string)node["pay_qty"]);
					break;
				case "Points_for_chipcoins":
					pointsForChipcoins = int.Parse((string)node["gain_qty"]);
					break;
				default:
					break;
			}
			string productId = (string)node["product_id"];
			// Tiers are recognised by a digit as the last character: "More_moves_2" adds its
			// pay_qty, while "More_moves_B" fails TryParse and is set only by the switch.
			if (productId.Contains("More_moves_")) {
				string rightPart = productId.Substring(Mathf.Max(productId.Length-1, 0));
				int val = -1;
				if (int.TryParse(rightPart, out val)) {
					moreMovesPriceList.Add(int.Parse((string)node["pay_qty"]));
				}
			} else if (productId.Contains("More_time_")) {
				string rightPart = productId.Substring(Mathf.Max(productId.Length-1, 0));
				int val = -1;
				if (int.TryParse(rightPart, out val)) {
					moreTimePriceList.Add(int.Parse((string)node["pay_qty"]));
				}
			}
		}
		// Ascending order makes tier position follow price, not the digit in the product id.
		moreMovesPriceList.Sort(delegate(int s1, int s2) {
			return s1.CompareTo(s2);
		});
		moreTimePriceList.Sort(delegate(int s1, int s2) {
			return s1.CompareTo(s2);
		});
	}

	public static int GetMovesPrice(int failCount) {
		if (moreMovesPriceList != null && moreMovesPriceList.Count > 0 && failCount >= 0) {
			// failCount is clamped to the last tier: with prices [3, 5, 8], 0 gives 3 and 5 gives
			// 8; a negative count or an empty list returns moreMovesPrice.
			int counter = Mathf.Min(moreMovesPriceList.Count-1, failCount);
			return moreMovesPriceList[counter];
		} else {
			return moreMovesPrice;
		}
	}
	public static int GetTimePrice(int failCount) {
		// Same clamped lookup over the more-time tiers, falling back to moreTimePrice.
		if (moreTimePriceList != null && moreTimePriceList.Count > 0 && failCount >= 0) {
			int counter = Mathf.Min(moreTimePriceList.Count-1, failCount);
			return moreTimePriceList[counter];
		} else {
			return moreTimePrice;
		}
	}
}
