/*
 * Builds and runs an in-game shop from a JSON product list. On Start, loadFromServer either reuses
 * the parsed cachedNode or runs SendRequest. SendRequest downloads the list, saves it to
 * PlayerPrefs, falls back to that saved copy or a bundled resource on error, and then calls
 * loadFromJSON. loadFromJSON sorts the products into chipcoin, netrino and misc groups, fills the
 * preassigned ShopItem grid buttons and wires each click to buyObject by product id. buyObject
 * finds the product again in cachedNode and routes it, by pay and gain currency, to an ad, a
 * social like, an in-app purchase or an in-game exchange, each behind a popup.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Advertisements;

public class StoreView : MonoBehaviour
{
	/// <summary>
	/// UI grid buttons
	/// </summary>
	public ShopItem[] chipcoinButtons, netrinoButtons, miscButtons;

	/// <summary>
	/// UpdateTabs hides the selected tab's button and shows only that tab's panel, so these six
	/// references must all be assigned.
	/// </summary>
	public GameObject chipcoinTabButton;
	public GameObject netrinoTabButton;
	public GameObject miscTabButton;
	public GameObject chipcoinTab;
	public GameObject netrinoTab;
	public GameObject miscTab;
	public enum TabSelected
	{
		Gear = 2
	}
	/// <summary>
	/// The current tab
	/// </summary>
	
	public static int currentTab = 1;
	/// <summary>
	/// The main store.
	/// </summary>
	public static StoreView mainStore;

	/// <summary>
	/// Store items for now as string
	/// </summary>
	public JSONNode cachedNode;
	/// <summary>
	/// Raw text that SendRequest parsed into cachedNode, whether it came from the server,
	/// PlayerPrefs or the bundled asset.
	/// </summary>
	private string cachedJsonString;
	
	//	UI 
	public GameObject gridView;
	public GameObject shopButton;
	public UIScrollView scroll;
	public static bool storeInitialization = false;
	/// <summary>
	/// Static, so it outlives any one StoreView; loadFromJSON adds only custom-group buttons to it,
	/// and refreshPrices walks exactly this list.
	/// </summary>
	public static List<ShopItem> shopItems = new List<ShopItem>();
	public Texture2D[] itemIcons;
	public GameObject tabNode;
	public UIGrid tabPanel;
	public UILabel headlineLabel;
	public UILabel descrLabel;
	private List<GameObject> tabObjects = new List<GameObject>();
	private List<Texture> shownTabs = new List<Texture>();
	/// <summary>
	/// Set at the end of loadFromJSON; a later call returns at once, so the grid is filled and its
	/// click handlers are wired only once per instance.
	/// </summary>
	private bool storeGenerated;
	/// <summary>
	/// True once SendRequest's download fails; loadFromJSON then gives real-money items a
	/// no-connection popup instead of a purchase handler.
	/// </summary>
	private bool offlineMode;

	/// <summary>
	/// Runs before Start, so Unity Ads is initialized and mainStore is set before the product list
	/// is requested; precaching lets the rewarded video zone become ready ahead of a watch_ad
	/// purchase.
	/// </summary>
	private void Awake ()
	{
		if (Advertisement.isSupported) {
			Advertisement.debugLevel = Advertisement.DebugLevel.NONE;
			Advertisement.allowPrecache = true;
			Advertisement.Initialize("YOUR_ADS_GAME_ID" , false);
		} else {
			Debug.Log("Platform not supported");
		}
		// Whichever instance wakes last becomes the shared mainStore.
		mainStore = this;
	}

	private void Start ()
	{
		loadFromServer();
	}

	/// <summary>
	/// First call to load programmatically generated shop items
	/// </summary>
	public void loadFromServer ()
	{
		// A null cachedNode means nothing has been parsed yet, so the list is fetched; otherwise
		// the grid is rebuilt from cached data, and that returns at once if it was already
		// generated.
		if (cachedNode== null) {
			StartCoroutine(SendRequest());
		}  else {
			loadFromJSON();
		}
	}
	
	/// <summary>
	/// Buying, yeehaw!
	/// </summary>
	/// <param name="itemToBuy"></param>
	private void buyObject(string itemToBuy) {
		foreach (JSONNode node in cachedNode["data"].Childs) {
			if (node["product_id"].Value == itemToBuy) {	// ITEM FOUND, solve payment and close and open popus
				// A player who already has the coin doubler is told so and stopped here, whatever
				// the pay currency.
				if (node["gain_currency"].Value == "chipcoin_double" && Statistics.coinDoubler) {
					NGUIManager.instance.popup(LocalizationManager.GetFromKey("COINDOUBLER_ALREADY_HAVE"),
							LocalizationManager.GetFromKey("COINDOUBLER_ALREADY_HAVE_HEAD"),
							null, null, false, "Ok!", null, false, true, enums.PopupCatAlign.top, enums.PopupTextAlign.left);
					refreshPrices();
					return;
				}

				if(node["pay_currency"].Value == "fb_like") { 
					SocialManager.LikeForMysterybox();
					refreshPrices ();
					return;
				}
				if(node["pay_currency"].Value == "watch_ad") {
					// The reward is granted only on ShowResult.Finished, so skipped or failed
					// views give nothing; pay_qty is placed in the static MysteryBoxesScreen field
					// before the screen opens.
					if( Advertisement.isReady("rewardedVideoZone"))	{	//to reward the player after viewing
						var options = new ShowOptions {
							resultCallback = result => {
								if (result == ShowResult.Finished) {
									MysteryBoxesScreen.mysteryBox_pay_qty = node["pay_qty"].AsInt;
									NGUIManager.instance.OpenMysteryBoxesScreen(1,10,"Screen - Shop",false);
								}
							}
						};
						Advertisement.Show("rewardedVideoZone",options);
						return;
					} else {
						NGUIManager.instance.popup(LocalizationManager.GetFromKey("NO_ADS_READY"),
							LocalizationManager.GetFromKey("NO_ADS_READY_HEAD"),null, null,
							false, "Ok!", null, false, true, enums.PopupCatAlign.top, enums.PopupTextAlign.left);
						return;
					}
				}
				if (node["pay_currency"].Value == "real") {
					// Clears any callback left from an earlier purchase; a new one is assigned
					// only after the player confirms the popup below.
					InAppHandler.instance.storeAction = null;
					// Remains a no-op unless the gain currency is chipcoin_double or netroleum,
					// which replace it with a purchase flow.
					System.Action okBuyAction = () => {};
					// For the doubler this raw key text is shown as it is; the netroleum branch
					// replaces it with a localized sentence.
					string confirmText = node["product_id"] + "_confirmation_text";
					if (node["gain_currency"].Value == "chipcoin_double") {
						if (Statistics.coinDoubler) {
							NGUIManager.instance.popup(LocalizationManager.GetFromKey("COINDOUBLER_ALREADY_HAVE"),
							LocalizationManager.GetFromKey("COINDOUBLER_ALREADY_HAVE_HEAD"),
							null, null, false, "Ok!", null, false, true, enums.PopupCatAlign.top, enums.PopupTextAlign.left);
							refreshPrices();
							return;
						}
						// Order on confirm: close the popup, set storeAction, then call
						// purchaseItem, so the success callback is in place before the purchase
						// starts.
						okBuyAction = () => {
							NGUIManager.instance.closePopupBySize(true);
							string doubleSuccess = LocalizationManager.GetFromKey("PURCHASE_DOUBLER_SUCCESS");
							string doubleSuccessHead = LocalizationManager.GetFromKey("PURCHASE_DOUBLER_SUCCESS_HEAD");
							// The grant is deferred into storeAction: activate the doubler, show a
							// success popup and refresh prices.
							InAppHandler.instance.storeAction = () => 
							{
								Statistics.activateCoinDoubler();
								NGUIManager.instance.popup(doubleSuccess, doubleSuccessHead, textureForItem(node),
									() => { NGUIManager.instance.closePopupBySize(false); },
									false, "Ok!", null, false, true, enums.PopupCatAlign.top, enums.PopupTextAlign.left);
								refreshPrices();
							};
							InAppHandler.instance.purchaseItem(node["product_id"],node["product_id_google"]);
						};
					} else if (node["gain_currency"].Value == "netroleum") {
						string successMessageNet = node["product_id"] + " success text";
						string successHeaderNet = LocalizationManager.GetFromKey("YOU_BOUGHT");


						// PURCHASE_CONF is a format string whose {0} receives the localized name
						// of the product id.
						confirmText = string.Format(LocalizationManager.GetFromKey("PURCHASE_CONF"),LocalizationManager.GetFromKey(node["product_id"]));
						successMessageNet = LocalizationManager.GetFromKey("PURCHASE_SUCCESS");
						okBuyAction = () => {
							NGUIManager.instance.closePopupBySize(true);
							InAppHandler.instance.storeAction = () => 
							{
								// The netrino credit is gain_qty, read from the node captured when
								// this product was matched.
								Statistics.globalStats.AddNetrinos(node["gain_qty"].AsInt);
								NGUIManager.instance.popup(successMessageNet, successHeaderNet, textureForItem(node),
									() => { NGUIManager.instance.closePopupBySize(false); },
									false, "Ok!", null, false, true, enums.PopupCatAlign.top, enums.PopupTextAlign.left, 1);
							};
							InAppHandler.instance.purchaseItem(node["product_id"],node["product_id_google"]);
						};
					}
					// The confirm button's label is the store price that InAppHandler returns for
					// the product's two ids.
					string link = InAppHandler.getPriceLabel(node["product_id"].Value, node["product_id_google"].Value);
					string name = LocalizationManager.GetFromKey(node["product_id"].Value);
					// okBuyAction runs only when the player presses the confirm button of this
					// popup.
					NGUIManager.instance.popup(confirmText, name, textureForItem(node),okBuyAction,false, link,
											null,true,true,enums.PopupCatAlign.bottom,enums.PopupTextAlign.justify, -1, -1, true);
					Debug.Log("preparing to purchase product: " + node["product_id"].Value);
				} else {	//	don't sell the basic crap with rMoney //	do a custom popup
					string confirmText = node["product_id"] + "_confirmation_text";
					string successMessage = node["product_id"] + "_success_text";
					string successHeader = LocalizationManager.GetFromKey("YOU_BOUGHT");


					confirmText = string.Format(LocalizationManager.GetFromKey("PURCHASE_CONF"),LocalizationManager.GetFromKey(node["product_id"]));
					successMessage = LocalizationManager.GetFromKey("PURCHASE_SUCCESS");
					// These flags pick the confirmation layout at the end. If none is set, as for
					// chipcoin_double paid in-game or an unknown gain currency, no popup opens and
					// purchFunc never runs.
					bool tunein = false;
					bool dispToNet = false;
					bool mysterybox = false;

					System.Action purchFunc = null;
					// Netroleum not bought with real money: the success popup is shown, then
					// gain_qty netrinos are credited.
					if(node["gain_currency"].Value == "netroleum") {
						tunein = true;
						purchFunc = () => {
							NGUIManager.instance.popup(successMessage,successHeader,textureForItem(node),null,false,"Ok!",null,false,true, enums.PopupCatAlign.top,enums.PopupTextAlign.left, 1);	//success popup
							Statistics.globalStats.AddNetrinos(node["gain_qty"].AsInt);
						};
					}
					
					Debug.Log(node["product_id"].Value + " // " + itemToBuy + " // " + node["gain_qty"].AsInt);
					if (node["gain_currency"].Value == "chipcoin") {
						dispToNet = true;
						purchFunc = () => {
							NGUIManager.instance.closePopupBySize(true);
							// Chipcoins are granted and the success popup shown only when
							// RemoveNetrinos(pay_qty) returns true.
							if (Statistics.globalStats.RemoveNetrinos(node["pay_qty"].AsInt)) {
								NGUIManager.instance.popup(successMessage,successHeader,textureForItem(node),() => { NGUIManager.instance.closePopupBySize(false); },false,"Ok!",null,false,true, enums.PopupCatAlign.left,enums.PopupTextAlign.left, 0);
								Debug.Log(node["product_id"].Value + " // " + itemToBuy + " // " + node["gain_qty"].AsInt);
								Statistics.globalStats.AddCoins(node["gain_qty"].AsInt);
							}
						};
					}

					if(node["gain_currency"].Value == "mysterybox") {
						mysterybox = true;
						purchFunc = () => {
							// The same process action goes to RemoveCoins and is also run directly
							// when RemoveCoins returns true.
							System.Action process = () => {
								MysteryBoxesScreen.mysteryBox_pay_qty = node["pay_qty"].AsInt;
								NGUIManager.instance.OpenMysteryBoxesScreen(1,10,"Screen - Shop",false);
							};
							NGUIManager.instance.closePopupBySize(true);
							Debug.Log("node[pay_qty].AsInt " + node["pay_qty"].AsInt);
							if (Statistics.globalStats.RemoveCoins(node["pay_qty"].AsInt,false, process)) {
								process();
							}
						};
					}

					if (node["gain_currency"].Value == "chipcoin_double") {
						purchFunc = () => {
							Statistics.activateCoinDoubler();
						};
					}
					
					
					Texture tex = textureForItem(node);
					string head = LocalizationManager.GetFromKey(node["product_id"].Value);
					// The netroleum layout shows "Ok!", while the chipcoin and mysterybox layouts
					// show pay_qty as the button text.
					if(tunein) {
						NGUIManager.instance.popup(confirmText,head,tex,purchFunc,
						                  false,"Ok!",null,true,true, enums.PopupCatAlign.top,enums.PopupTextAlign.justify);
					} else if(dispToNet) {
						NGUIManager.instance.popup(confirmText,head,tex,purchFunc,
						                           false,node["pay_qty"],null,true,true, enums.PopupCatAlign.right,enums.PopupTextAlign.right, -1, 1, true);
					} else if(mysterybox) {
						NGUIManager.instance.popup(confirmText,head,tex,purchFunc,
						                           false,node["pay_qty"],null,true,true, enums.PopupCatAlign.x,enums.PopupTextAlign.center, -1, 0, true);
					}

				}
				// Returning after the first match means a duplicate product_id later in the list
				// is never reached.
				return;
			}
		}
	}
	
	/// <summary>
	/// Picks an icon by exact gain_currency first, then by substring combinations; tabIcon only
	/// changes the result for mysterybox, netroleum and chipcoin. Size thresholds are strict:
	/// netroleum 500 gets Nutrinos_m and 501 gets Nutrinos_l, while chipcoin 20000 gets coins_m.
	/// Unmatched values are logged and return null. itemIcons must hold at least 18 entries for
	/// every index used here.
	/// </summary>
	public Texture textureForItem(JSONNode node, bool tabIcon = false) {
		if (node["gain_currency"].Value == "mysterybox") {
			if (tabIcon) {
				return Resources.Load<Texture2D>("storeicons/Colored_dut_Shop_Mysterybox dut");
			}

			if (node["pay_currency"].Value == "watch_ad")
				return itemIcons[17];
			return itemIcons[0];
		}
		if (node["gain_currency"].Value == "netroleum") {
			if (tabIcon) {
				return Resources.Load<Texture2D>("storeicons/Colored_dut_Shop_Neutrino dut");
			}
				if (node ["gain_qty"].AsInt > 1000)
					return Resources.Load<Texture2D> ("storeicons/Nutrinos_xl");
				else if (node ["gain_qty"].AsInt > 500)
					return Resources.Load<Texture2D> ("storeicons/Nutrinos_l");
				else if (node ["gain_qty"].AsInt > 200)
					return Resources.Load<Texture2D> ("storeicons/Nutrinos_m");
				else if (node ["gain_qty"].AsInt > 100)
					return Resources.Load<Texture2D> ("storeicons/Nutrinos_s");
				else
					return Resources.Load<Texture2D> ("storeicons/Nutrinos_xxs");
		} else if (node["gain_currency"].Value == "lives"){
			return itemIcons[2];
		} else if (node["gain_currency"].Value == "chipcoins") {
			return itemIcons[3];
		} else if (node ["gain_currency"].Value == "chipcoin") {
			if (tabIcon) {
				return Resources.Load<Texture2D>("storeicons/Colored_dut_Shop_ChipCoin");
			}
				if (node ["gain_qty"].AsInt > 40000)
					return Resources.Load<Texture2D> ("storeicons/coins_xl");
				else if (node ["gain_qty"].AsInt > 20000)
					return Resources.Load<Texture2D> ("storeicons/coins_l");
				else if (node ["gain_qty"].AsInt > 10000)
					return Resources.Load<Texture2D> ("storeicons/coins_m");
				else if (node ["gain_qty"].AsInt > 1000)
					return Resources.Load<Texture2D> ("storeicons/coins_s");
				else 
					return Resources.Load<Texture2D> ("storeicons/coins_xxs");
		} else if (node ["gain_currency"].Value == "netroleum_booster") {
			return itemIcons[5];
		} else if (node ["gain_currency"].Value == "santa") {
			return itemIcons[14];
		} else if (node ["gain_currency"].Value.Contains("lives") && node["gain_currency"].Value.Contains("mysterybox") && node["gain_currency"].Value.Contains("chipcoins")){
			return itemIcons[7];
		} else if (node["gain_currency"].Value.Contains("lives") && node["gain_currency"].Value.Contains("mysterybox")) {
			return itemIcons[6];
		} else if (node["gain_currency"].Value.Contains("chipcoin_double")) {
			return itemIcons[16];
		}
		Debug.Log(node["gain_currency"].Value);
		return null;
	}
	
	/// <summary>
	/// Programmatically generates store items from JSON large big
	/// </summary>
	private void loadFromJSON() {
		if (storeGenerated) {
			return;
		}
		List<JSONNode> chipcoinPurch = new List<JSONNode>();
		List<JSONNode> netrinoPurch = new List<JSONNode>();
		List<JSONNode> mysteryPurch = new List<JSONNode>();
		List<JSONNode> customPurch = new List<JSONNode>();
		foreach (JSONNode node in cachedNode["data"].Childs) {
			// The cast uses SimpleJSON's implicit string conversion, giving the node's Value.
			switch ((string)node["gain_currency"]) {
			case "netroleum":
				if (node["pay_currency"].Value.Equals("real")) {
					netrinoPurch.Add(node);
				}
				else {
					customPurch.Add(node);
				}
				break;
			case "chipcoin":
				if (node["pay_currency"].Value == "netroleum") {
					chipcoinPurch.Add(node);
				}
				else {
					customPurch.Add(node);
				}
				break;
			case "mysterybox":
				if (node["pay_currency"].Value == "netroleum" || node["pay_currency"].Value == "chipcoin") {
					mysteryPurch.Add(node);
				}
				else {
					customPurch.Add(node);
				}
				break;
			default:
				customPurch.Add(node);
				break;
			}
		}

		//	sort by amount
		chipcoinPurch.Sort( (JSONNode c1, JSONNode c2) => {return -1 * c1["gain_qty"].AsInt.CompareTo(c2["gain_qty"].AsInt);});
		// Multiplying CompareTo by -1 sorts descending, so gain_qty values 500 and 1000 order as
		// 1000, 500; the mystery group is not sorted and keeps JSON order.
		netrinoPurch.Sort(  (JSONNode c1, JSONNode c2) => {return -1 * c1["gain_qty"].AsInt.CompareTo(c2["gain_qty"].AsInt);});
		customPurch.Sort(   (JSONNode c1, JSONNode c2) => {return -1 * c1["gain_qty"].AsInt.CompareTo(c2["gain_qty"].AsInt);});
		// All chipcoin and netrino slots are hidden first, so only the slots filled below show;
		// misc slots are not hidden here.
		foreach (ShopItem gridButton in chipcoinButtons) {
			gridButton.gameObject.SetActive(false);
		}
		foreach (ShopItem gridButton in netrinoButtons) {
			gridButton.gameObject.SetActive(false);
		}
		// Slot index for the next product, capped at largestScale. With 8 products and 6 buttons,
		// slots 0–4 take the first five and slot 5 is rewritten until it holds the eighth; with 5
		// or fewer buttons, the extra products fail the length check.
		int cnt = 0;
		int largestScale = 5;
		foreach (JSONNode node in chipcoinPurch) {
			if (chipcoinButtons != null && chipcoinButtons.Length > cnt) {
				if (chipcoinButtons[cnt] != null) {
					ShopItem button = chipcoinButtons[cnt];
					button.gameObject.SetActive(true);
					button.SetShopItem(
						node ["product_id"].Value,
						node ["product_id_google"].Value,
						node ["tagline"].Value,
						node ["gain_qty"].AsInt,
						node ["pay_qty"].AsInt,
						node ["gain_currency"].Value,
						node ["pay_currency"].Value,
						textureForItem(node));
					button.transform.name = node ["product_id"].Value;
					// Offline real-money items get a no-connection popup instead of buyObject.
					if (offlineMode && node["pay_currency"].ToString().Contains("real")) {
						button.button.simpleClick = () => {
							NGUIManager.instance.popup(LocalizationManager.GetFromKey("NO_INTERWEB_DESC"), LocalizationManager.GetFromKey("NO_INTERWEB_HEADER"),null, null,false, LocalizationManager.GetFromKey("BUTTON_NO_INTERWEB"), null, false, true, enums.PopupCatAlign.middle, enums.PopupTextAlign.left);
						};
					} else {
						button.button.simpleClick = () => {
							// The button's name was set to product_id just above, and it is read
							// at click time to look the product up again.
							buyObject(button.transform.name);
						};
					}
				}
			}
			cnt = Mathf.Min(cnt + 1, largestScale);
		}
		int netrinoCnt = 0;
		largestScale = 5;
		foreach (JSONNode node in netrinoPurch) {
			if (netrinoButtons != null && netrinoButtons.Length > netrinoCnt) {
				if (netrinoButtons[netrinoCnt] != null) {
					ShopItem button = netrinoButtons[netrinoCnt];
					button.gameObject.SetActive(true);
					button.SetShopItem(
						node ["product_id"].Value,
						node ["product_id_google"].Value,
						node ["tagline"].Value,
						node ["gain_qty"].AsInt,
						node ["pay_qty"].AsInt,
						node ["gain_currency"].Value,
						node ["pay_currency"].Value,
						textureForItem(node));
					button.transform.name = node ["product_id"].Value;
					if (offlineMode && node["pay_currency"].ToString().Contains("real")) {
						button.button.simpleClick = () => {
							NGUIManager.instance.popup(LocalizationManager.GetFromKey("NO_INTERWEB_DESC"), LocalizationManager.GetFromKey("NO_INTERWEB_HEADER"),null, null,false,LocalizationManager.GetFromKey("BUTTON_NO_INTERWEB"), null, false, true, enums.PopupCatAlign.middle, enums.PopupTextAlign.left);
						};
					} else {
						button.button.simpleClick = () => {
							buyObject(button.transform.name);
						};
					}
				}
			}
			netrinoCnt = Mathf.Min(netrinoCnt + 1, largestScale);
		}
		int miscCnt = 0;
		largestScale = 5;
		foreach (JSONNode node in mysteryPurch) {
			if (miscButtons != null && miscButtons.Length > miscCnt) {
				if (miscButtons[miscCnt] != null) {
					ShopItem button = miscButtons[miscCnt];
					button.gameObject.SetActive(true);
					button.SetShopItem(
						node ["product_id"].Value,
						node ["product_id_google"].Value,
						node ["tagline"].Value,
						node ["gain_qty"].AsInt,
						node ["pay_qty"].AsInt,
						node ["gain_currency"].Value,
						node ["pay_currency"].Value,
						textureForItem(node));
					button.transform.name = node ["product_id"].Value;
					if (offlineMode && node["pay_currency"].ToString().Contains("real")) {
						button.button.simpleClick = () => {
							NGUIManager.instance.popup(LocalizationManager.GetFromKey("NO_INTERWEB_DESC"), LocalizationManager.GetFromKey("NO_INTERWEB_HEADER"),null, null, false,LocalizationManager.GetFromKey("BUTTON_NO_INTERWEB"), null, false, true, enums.PopupCatAlign.middle, enums.PopupTextAlign.left);
						};
					} else {
						button.button.simpleClick = () => {
							buyObject(button.transform.name);
						};
					}
				}
			}
			miscCnt = Mathf.Min(miscCnt + 1, largestScale);
		}

		//	CUSTOM
		int customCnt = miscCnt;
		largestScale = 5;
		foreach(JSONNode node in customPurch) {
			if (miscButtons != null && miscButtons.Length > customCnt) {
				if (miscButtons[customCnt] != null) {
					ShopItem button = miscButtons[customCnt];
					button.gameObject.SetActive(true);
					button.SetShopItem(
						node ["product_id"].Value,
						node ["product_id_google"].Value,
						node ["tagline"].Value,
						node ["gain_qty"].AsInt,
						node ["pay_qty"].AsInt,
						node ["gain_currency"].Value,
						node ["pay_currency"].Value,
						textureForItem(node));
					button.transform.name = node ["product_id"].Value;
					if (offlineMode && node["pay_currency"].ToString().Contains("real")) {
						button.button.simpleClick = () => {
							NGUIManager.instance.popup(LocalizationManager.GetFromKey("NO_INTERWEB_DESC"), LocalizationManager.GetFromKey("NO_INTERWEB_HEADER"),null, null,false,LocalizationManager.GetFromKey("BUTTON_NO_INTERWEB"), null, false, true, enums.PopupCatAlign.middle, enums.PopupTextAlign.left);
						};
					} else {
						button.button.simpleClick = () => {
							buyObject(button.transform.name);
						};
					}
					// Only custom-group buttons are added, so refreshPrices reaches only these.
					shopItems.Add(button);
				}
			}
			customCnt = Mathf.Min(customCnt + 1, largestScale);
		}

		// Marks the grid as built, then shows the panel for the current tab.
		storeGenerated = true;
		UpdateTabs();
	}

	//for onClick
	public void SetTab1()
	{
		// 0 selects the chipcoin panel in UpdateTabs, 1 the netrino panel and 2 the misc panel.
		currentTab = 0;
		UpdateTabs();
	}
	public void SetTab2()
	{
		currentTab = 1;
		UpdateTabs();
	}
		public void SetTab3()
	{
		currentTab = 2;
		UpdateTabs();
	}

	/// <summary>
	/// currentTab 1 shows netrinos, 0 shows chipcoins and any other value shows misc. Because
	/// currentTab is static with a default of 1, the netrino panel opens first and a chosen tab
	/// survives re-enabling.
	/// </summary>
	public void UpdateTabs()
	{
		if(currentTab == 1) {
			currentTab = 1;
			netrinoTabButton.SetActive(false);
			chipcoinTabButton.SetActive(true);
			miscTabButton.SetActive(true);

			netrinoTab.SetActive(true);
			chipcoinTab.SetActive(false);
			miscTab.SetActive(false);

		}
		else if (currentTab == 0) {
			chipcoinTabButton.SetActive(false);
			netrinoTabButton.SetActive(true);
			miscTabButton.SetActive(true);

			chipcoinTab.SetActive(true);
			netrinoTab.SetActive(false);
			miscTab.SetActive(false);

		}
		else {
			miscTabButton.SetActive(false);
			chipcoinTabButton.SetActive(true);
			netrinoTabButton.SetActive(true);

			miscTab.SetActive(true);
			chipcoinTab.SetActive(false);
			netrinoTab.SetActive(false);

		}
	}

	/// <summary>
	/// Maps gain currency to chipcoin 0, mysterybox 1, netroleum 2 and anything else 3.
	/// </summary>
	private int GetTabIndex (string gain_currency)
	{
		switch (gain_currency) {
				case "chipcoin":
						return 0;
				case "mysterybox":
						return 1;
				case "netroleum":
						return 2;
				default:
						return 3;
				}
	}

	public void slideToArea ()
	{
	}

	/// <summary>
	/// Runs on both gaining and losing focus, and always hides the loading screen; focusStatus is
	/// not read.
	/// </summary>
	private void OnApplicationFocus (bool focusStatus)
	{
		NGUIManager.instance.toggleLoadingScreen (false, string.Empty);
	}

	/// <summary>
	/// Fallback chain: server text, which is also saved under "storeitems"; then the saved copy;
	/// then Resources "apicache/store". offlineMode is set on any request error, even when the
	/// saved copy is used. The URL ends with CDNManager.versionNumber.
	/// </summary>
	public IEnumerator SendRequest() {
		WWW request = new WWW("https://api.store.example/store/"+CDNManager.versionNumber);
		yield return request;
		string result = string.Empty;
		if(string.IsNullOrEmpty(request.error)) {
			result = request.text;
			PlayerPrefs.SetString("storeitems",result);
		} else {
			Debug.LogError("WWW STORE error: "+request.error);
			result = PlayerPrefs.GetString("storeitems");
			Debug.Log(result);
			// PlayerPrefs.GetString returns an empty string for a missing key, so a first run
			// without network falls through to the bundled asset.
			if(result == null || result == string.Empty)
			{
				TextAsset fromAsset = (TextAsset)Resources.Load("apicache/store");
				result = fromAsset.text;
			}
			offlineMode = true;
		}
		cachedJsonString = result;
		cachedNode = JSON.Parse(cachedJsonString);

		loadFromJSON();
	}

	/// <summary>
	/// Updates price labels on the buttons in shopItems only.
	/// </summary>
	private void refreshPrices ()
	{
		foreach (ShopItem s in shopItems) {
			s.RefreshPrices();		
		}
	}
	

	/// <summary>
	/// Runs on every activation, and on the first one before Start, so the current tab is applied
	/// even before the grid is filled.
	/// </summary>
	private void OnEnable ()
	{
		refreshPrices();
		MenuTransition.Open(gameObject);
		UpdateTabs();	
	}

	/// <summary>
	/// While any touch is down, each frame restarts a 0.25-second tween scaling every tabObjects
	/// entry to 2.
	/// </summary>
	void Update ()
	{
		if (Input.touches.Length > 0) {
			for (int i = 0; i < tabObjects.Count; i++) {
				TweenScale.Begin (tabObjects[i], 0.25f, new Vector3 (2, 2, 2));
			}
		}
	}
}
