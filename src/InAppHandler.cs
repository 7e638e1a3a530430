/*
 * Connects the game's store to the Google Play billing plugin. Start restores the paying-customer
 * flag, initialises billing unless the store already is, queries a fixed SKU list and subscribes
 * each handler; OnDisable removes the same handlers. A caller sets storeAction and then calls
 * purchaseItem, which shows a loading screen and starts the purchase. The success and consume
 * handlers run and clear storeAction, and the purchase and consume handlers hide the loading
 * screen when they finish. blockIAP is raised when billing or the SKU query fails, and lowered
 * after a successful query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppHandler : MonoBehaviour
{
	public static InAppHandler instance;
	/// <summary>
	/// Reward callback for the purchase in progress; the purchase handlers clear it after running
	/// it.
	/// </summary>
	public Action storeAction;
	public static bool blockIAP;
	public static bool payingCustomer;
	private string[] productIdentifiers;
	private static List<GoogleSkuInfo> cachedProducts;
	private void Start()
	{
		InAppHandler.instance = this;
		// PlayerPrefs.GetInt returns 0 for a key never set, so a new install starts as non-paying.
		InAppHandler.payingCustomer = (PlayerPrefs.GetInt("paid_before") == 1);
		if (!StoreView.storeInitialization)
		{
			GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		}
		this.loadAndroidSKUs();
		GoogleIABManager.billingSupportedEvent += new Action(this.billingSupportedEvent);
		GoogleIABManager.billingNotSupportedEvent += new Action<string>(this.billingNotSupportedEvent);
		GoogleIABManager.queryInventorySucceededEvent += new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.queryInventorySucceededEvent);
		GoogleIABManager.queryInventoryFailedEvent += new Action<string>(this.queryInventoryFailedEvent);
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += new Action<string, string>(this.purchaseCompleteAwaitingVerificationEvent);
		GoogleIABManager.purchaseSucceededEvent += new Action<GooglePurchase>(this.purchaseSucceededEvent);
		GoogleIABManager.purchaseFailedEvent += new Action<string>(this.purchaseFailedEvent);
		GoogleIABManager.consumePurchaseSucceededEvent += new Action<GooglePurchase>(this.consumePurchaseSucceededEvent);
		GoogleIABManager.consumePurchaseFailedEvent += new Action<string>(this.consumePurchaseFailedEvent);
	}
	public static string getPriceLabel(string itunesKey, string androidKey)
	{
		// Prices are blank before any inventory arrives; a key missing from the cached SKUs yields
		// "? USD".
		if (InAppHandler.cachedProducts == null)
		{
			return string.Empty;
		}
		foreach (GoogleSkuInfo current in InAppHandler.cachedProducts)
		{
			if (current.productId == androidKey)
			{
				return current.price;
			}
		}
		return "? USD";
	}
	public void purchaseItem(string itunesKey, string androidKey)
	{
		NGUIManager.instance.toggleLoadingScreen(true, "Processing...");
		GoogleIAB.purchaseProduct(androidKey, "payload");
	}
	public void restorePurchases()
	{
		// Restoring only asks IntroPopup to refresh its pre-game view.
		IntroPopup.refreshPregame(false);
	}
	private void OnDisable()
	{
		// Freshly created delegates still unsubscribe, since delegate equality compares target and
		// method.
		GoogleIABManager.billingSupportedEvent -= new Action(this.billingSupportedEvent);
		GoogleIABManager.billingNotSupportedEvent -= new Action<string>(this.billingNotSupportedEvent);
		GoogleIABManager.queryInventorySucceededEvent -= new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.queryInventorySucceededEvent);
		GoogleIABManager.queryInventoryFailedEvent -= new Action<string>(this.queryInventoryFailedEvent);
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= new Action<string, string>(this.purchaseCompleteAwaitingVerificationEvent);
		GoogleIABManager.purchaseSucceededEvent -= new Action<GooglePurchase>(this.purchaseSucceededEvent);
		GoogleIABManager.purchaseFailedEvent -= new Action<string>(this.purchaseFailedEvent);
		GoogleIABManager.consumePurchaseSucceededEvent -= new Action<GooglePurchase>(this.consumePurchaseSucceededEvent);
		GoogleIABManager.consumePurchaseFailedEvent -= new Action<string>(this.consumePurchaseFailedEvent);
	}
	private void loadAndroidSKUs()
	{
		this.productIdentifiers = new string[]
		{
			"clickboom_friend_slot_1_purchase_iap_b",
			"clickboom_fulllives_purchaseiap",
			"clickboom_netrino_1_purchase_iap_b",
			"clickboom_netrino_2_purchase_iap_b",
			"clickboom_netrino_3_purchase_iap_b",
			"clickboom_netrino_4_purchase_iap_b",
			"clickboom_netrino_5_purchase_iap_b"
		};
		// billingSupportedEvent runs this query again once billing is confirmed.
		GoogleIAB.queryInventory(this.productIdentifiers);
	}
	private void billingSupportedEvent()
	{
		Debug.Log("billingSupportedEvent");
		// Marking the store initialised keeps a later Start from calling GoogleIAB.init again.
		StoreView.storeInitialization = true;
		this.loadAndroidSKUs();
	}
	private void billingNotSupportedEvent(string error)
	{
		Debug.Log("billingNotSupportedEvent: " + error);
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
		MenuManager.mainMenuManager.showPopup(MenuManager.Popup.Custom, "Billing not supported by this device.", false, 0, null);
		// The block stays in effect until a later inventory query succeeds.
		InAppHandler.blockIAP = true;
	}
	private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		InAppHandler.cachedProducts = skus;
		// Shop items re-read their prices now that cachedProducts is set.
		using (List<ShopItem>.Enumerator enumerator = StoreView.shopItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ShopItem current = enumerator.Current;
				current.RefreshPrices();
			}
		}
		using (List<GoogleSkuInfo>.Enumerator enumerator2 = skus.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				GoogleSkuInfo current2 = enumerator2.Current;
				// Consuming each queried SKU makes any owned copy purchasable again under Google
				// Play billing.
				GoogleIAB.consumeProduct(current2.productId);
			}
		}
		InAppHandler.blockIAP = false;
	}
	private void queryInventoryFailedEvent(string error)
	{
		InAppHandler.blockIAP = true;
		MenuManager.mainMenuManager.showPopup(MenuManager.Popup.Custom, "Could not retrieve product list from Google Play.", false, 0, null);
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
	}
	private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
		Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
	}
	private void purchaseSucceededEvent(GooglePurchase purchase)
	{
		// Validation goes to the server with the developer payload. The reward runs here and
		// storeAction is cleared, so the consume handler finds nothing left to run.
		GoogleIAB.consumeProduct(purchase.productId);
		SocialManager.instance.ServerValidatePurchase(purchase.developerPayload, string.Empty);
		this.storeAction.Invoke();
		this.storeAction = null;
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
	}
	private void purchaseFailedEvent(string error)
	{
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
		MenuManager.mainMenuManager.showPopup(MenuManager.Popup.Custom, error, false, 0, null);
	}
	private void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		// Any successful consume, including those requested after an inventory query, sets the
		// persisted paying flag.
		InAppHandler.payingCustomer = true;
		PlayerPrefs.SetInt("paid_before", 1);
		if (this.storeAction != null)
		{
			this.storeAction.Invoke();
		}
		this.storeAction = null;
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
	}
	private void consumePurchaseFailedEvent(string error)
	{
		Debug.Log("consumePurchaseFailedEvent: " + error);
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
	}
}
