/*
 * Offers a real-money netroleum pack when the player lacks enough. ShowNetrinoPack scans the
 * economy JSON cached by Economy and chooses a pack. buyObject then shows a purchase popup whose
 * confirm action arms InAppHandler.storeAction with the reward and starts the purchase.
 */
using System;
using Holoville.HOTween;
using SimpleJSON;
using UnityEngine;

public class OutOfNetrinosHandler : MonoBehaviour {
	public static OutOfNetrinosHandler instance = null;
	/// <summary>
	/// These fields are static, so highestNode keeps the largest pack seen across calls; bestNode
	/// is read only when the current call set it.
	/// </summary>
	private static JSONNode bestNode;
	private static JSONNode highestNode;
	private static JSONNode currentNode;
	private void Awake() {
		instance = this;
	}
	public void ShowNetrinoPack(int value) {
		int smallestPackValue = 999999999;
		bool gotPackBigEnough = false;
		if (Economy.cachedNode == null)
		{
			Debug.LogError("No economy cachenode");
			return;
		}
		if (Economy.cachedNode["data"] == null)
		{
			Debug.LogError("No data subset");
			return;
		}
		foreach(JSONNode node in Economy.cachedNode["data"].Childs) {
			if (node["gain_currency"].Value == "netroleum" && node["pay_currency"].Value == "real" && node["gain_qty"] != null) {
				int gainQty = node["gain_qty"].AsInt;
				// Picks the smallest pack that covers value; if none does, the largest is bought.
				// With packs of 100, 500 and 1200, value 300 chooses 500 and value 2000 chooses
				// 1200.
				if (gainQty >= value && gainQty != 0 && smallestPackValue > gainQty) {
					smallestPackValue = Mathf.Min(gainQty, smallestPackValue);
					OutOfNetrinosHandler.bestNode = node;
					gotPackBigEnough = true;
				}
				if (highestNode == null) {
					highestNode = node;
				}
				if (highestNode["gain_qty"].AsInt < gainQty) {
					highestNode = node;
				}
			}
		}
		if (gotPackBigEnough) {
			buyObject(bestNode);
		} else {
			buyObject(highestNode);
		}
	}
	private void buyObject(JSONNode node) {
		currentNode = node;

		// Clearing any earlier reward first means a dismissed popup leaves nothing to grant.
		InAppHandler.instance.storeAction = null;

		string successHeaderNet = LocalizationManager.GetFromKey("YOU_BOUGHT");
		string successMessageNet = LocalizationManager.GetFromKey("PURCHASE_SUCCESS");

		Action buyAction = delegate {
			//close not enough netrino popup
			NGUIManager.instance.closePopupBySize(true);
			InAppHandler.instance.storeAction = delegate {
				// currentNode is read when the reward runs, so the credited quantity comes from
				// the latest buyObject call.
				Statistics.globalStats.AddNetrinos(currentNode["gain_qty"].AsInt);
				NGUIManager.instance.popup( successMessageNet, successHeaderNet, StoreView.mainStore.textureForItem(currentNode, false), ()=>{NGUIManager.instance.closePopupBySize(false);},
					false, "Ok!", null, false, true, 0, 0, 1, -1, false, false, -1f, false, true);
			};

			InAppHandler.instance.purchaseItem(node["product_id"].Value, node["product_id_google"].Value);
		};
		string netrinoEurCost = InAppHandler.getPriceLabel(node["product_id"].Value, node["product_id_google"].Value);
		// Replace fills {0} with the pack's quantity; string.Format then runs on that text with
		// the localized product name.
		string notEnoughNetrinoDesc = LocalizationManager.GetFromKey("NOTENOUGHNETRINO_DESC").Replace("{0}", currentNode["gain_qty"].Value);
		NGUIManager.instance.popup(
			string.Format(notEnoughNetrinoDesc, LocalizationManager.GetFromKey(node["product_id"].Value)),
			LocalizationManager.GetFromKey("NOTENOUGHNETRINO_HEADER"),
			StoreView.mainStore.textureForItem(node, false),
			buyAction,
			false,
			netrinoEurCost,
			null,
			true,
			true,
			1,
			2,
			-1,
			-1,
			false,
			false,
			-1f,
			false,
			true);
		Debug.Log("preparing to purchase product: " + node["product_id"].Value);
	}
}
