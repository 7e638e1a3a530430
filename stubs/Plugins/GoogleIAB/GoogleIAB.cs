// Stand-in for the Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo):
// no store here. init reports billing supported; the inventory lists no products (and the purchases still owned);
// every purchase answers not paid through purchaseFailedEvent, unless a test's own call to
// GoogleIAB.TestPaysNextPurchase(true) lets the next purchase pay (test hook only, no setting turns it on).
// Consuming works only for a paid, unconsumed product. Answers come on the next frame, as the plug-in's do.
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable CS0067 // events the game subscribes to that no answer here raises

public class GooglePurchase
{
	public string productId { get; internal set; }
	public string developerPayload { get; internal set; }
}

public class GoogleSkuInfo
{
	public string productId { get; internal set; }
	public string price { get; internal set; }
}

public static class GoogleIAB
{
	static bool paysNext;
	static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

	// For tests only: the next purchaseProduct pays (once).
	public static void TestPaysNextPurchase(bool pays) { paysNext = pays; }

	public static void init(string publicKey)
	{
		PluginCallbacks.Post(GoogleIABManager.BillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		PluginCallbacks.Post(() => GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned.Values), new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		bool pays = paysNext;
		paysNext = false;
		Debug.Log("GoogleIAB.purchaseProduct " + sku + (pays ? ": paid (test)" : ": not paid"));
		PluginCallbacks.Post(() =>
		{
			if (!pays)
			{
				GoogleIABManager.PurchaseFailed("Purchase failed: no payment was made.");
				return;
			}
			var purchase = new GooglePurchase { productId = sku, developerPayload = developerPayload };
			owned[sku] = purchase;
			GoogleIABManager.PurchaseSucceeded(purchase);
		});
	}

	public static void consumeProduct(string sku)
	{
		PluginCallbacks.Post(() =>
		{
			GooglePurchase purchase;
			if (sku != null && owned.TryGetValue(sku, out purchase))
			{
				owned.Remove(sku);
				GoogleIABManager.ConsumePurchaseSucceeded(purchase);
			}
			else
				GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku);
		});
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
	internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	internal static void PurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	internal static void ConsumePurchaseSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	internal static void ConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}
