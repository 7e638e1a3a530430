/*
 * Out-of-lives screen offering three ways back into play: a rewarded video for one life, a full
 * refill paid in netrinos, or a refill bought through the store. While the map's lives timer is
 * active, the screen copies it each frame, and when the screen opens the store button shows the
 * store price.
 */
using UnityEngine;
using System;

public class OutOfLivesView : MonoBehaviour, ILocalizable
{	
	#region Members
	public UILabel headlineName;
	public UITexture heartUITex;
	public UILabel descriptUILabel;
	public UILabel timerUILabel;
	public UILabel button1UILabel;
	public UILabel button2UILabel;
	public UILabel mapTimerMeter;
	public Texture[] heartImgs;
	private System.Action storeAction;
	private bool blockIAP;
	private string[] productIdentifiers;
	private string productPrice;
	#endregion
	
	#region Localization
	void ILocalizable.SetStrings()
	{
		headlineName.text = LocalizationManager.GetFromKey("OUTOFLIVES_HEADER");
		descriptUILabel.text = LocalizationManager.GetFromKey("OUTOFLIVES_DESC");
		button1UILabel.text = LocalizationManager.GetFromKey("BUTTON_ASKFRIENDS");
        // OnEnable also sets this label, to the buy-now text with the store price.
        button2UILabel.text = Economy.fullLivesPrice.ToString();
	}
	#endregion
	
	public void watchVideoForLife()
    {
        // A life is granted only when the ad result is Finished, and then the world map is shown;
        // when no ad is ready, a notice popup appears instead.
        if (UnityEngine.Advertisements.Advertisement.isReady("rewardedVideoZone")) {
            var options = new UnityEngine.Advertisements.ShowOptions
            {
                resultCallback = result =>
                {
                    if (result == UnityEngine.Advertisements.ShowResult.Finished) {
						LivesManager.gainLife();
						MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WorldMap, "Screen - Map");
					}
			}
		};
        UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", options);
		} else {
			NGUIManager.instance.popup(LocalizationManager.GetFromKey("NO_ADS_READY"), LocalizationManager.GetFromKey("NO_ADS_READY_HEAD"), null, null, false, "Ok!", null, false, true, 0, 0, -1, -1, false, false, -1f, false, true);
		}
	}
	
	// purchase full life with netriod
	public void PurchaseLives()
	{		
		// Runs from the popup; the refill is applied only when RemoveNetrinos reports the price
		// was taken.
		System.Action myAction = delegate() {
			if(Statistics.globalStats.RemoveNetrinos(Economy.fullLivesPrice, true)){
				Statistics.globalStats.purchaseFullLife();
			}
		};
		string productName = Economy.fullLivesPrice.ToString();	
		NGUIManager.instance.popup(LocalizationManager.GetFromKey("PURCHASE_LIVES_BODY"), LocalizationManager.GetFromKey("PURCHASE_LIVES_HEADER"), NGUIManager.instance.popupLabelIcons[6], myAction, false, productName, null, false, true, 0, 1, -1, 1, false, false, -1f, false, false);
		NGUIManager.returnToPage(17, "Screen - Out of lives");
	}

    // purchase full life with Card
    public void PurchaseLivesIAP() {
        // While store purchases are blocked, an offline message is shown and nothing is bought.
        if (InAppHandler.blockIAP) {
            MenuManager.mainMenuManager.showPopup(MenuManager.Popup.Custom, LocalizationManager.GetFromKey("BUY_LIVES_OFFLINE"));
            return;
        }
        // The refill is stored as InAppHandler's storeAction before the purchase starts.
        InAppHandler.instance.storeAction = delegate() {
            Statistics.globalStats.purchaseFullLife();
        };
        
        InAppHandler.instance.purchaseItem("fulllives_PurchaseIAP", OutOfLivesView.androidSKU);
    }
    private static string androidSKU = "clickboom_fulllives_purchaseiap";

	void OnApplicationFocus(bool focusStatus){
		// Any focus change, gained or lost, hides the loading screen.
		NGUIManager.instance.toggleLoadingScreen(false);
	}
	
	#region Unity Stuff
	private void Update() {
        // Copies the map timer text only while that meter is active.
        if (mapTimerMeter.gameObject.activeInHierarchy) {
            timerUILabel.text = mapTimerMeter.text;
        }
    }
	
	private void OnEnable() {
        button2UILabel.text = LocalizationManager.GetFromKey("BUTTON_BUYNOW") + " (" + InAppHandler.getPriceLabel("fulllives_PurchaseIAP", OutOfLivesView.androidSKU) + ")";
        MenuTransition.Open(gameObject);
    }
	
	#endregion
}
