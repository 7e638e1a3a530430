/*
 * Fills in one shop entry. SetShopItem stores the product IDs and currency types, then picks a
 * description: by the gained currency, and for mystery boxes by how they are paid for. It also
 * sets the localized name and tagline. It then calls RefreshPrices for the price text and
 * SetupButtonLayout to style the button and price for the paying currency. RefreshPrices is public
 * and can run again later to update the text from the store price, like status or doubler status;
 * it relies on fields that SetShopItem sets, so it must run after it.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
	public GameObject taglineObject;
	public UILabel itemNameLabel, itemDescLabel, priceLabel, taglineLabel;
	public UITexture gainImg, payImg, buttonTexture;
	public string itunesProductId, androidProductId;
	public UIButton button;

	/// <summary>
	/// Set only by SetShopItem; true only when payCurrency is "real", and it makes RefreshPrices
	/// ask the in-app store for the price.
	/// </summary>
	bool isRealCurrency;

	public string payCurrencyType, gainCurrencyType;
		
	public void SetShopItem(string productId, string productIdAndroid, string tagline, int gainQnty, int payQnty, string gainCurrency,
		string payCurrency, Texture gainItemImg)
	{
		itunesProductId = productId;
		androidProductId = productIdAndroid;
		payCurrencyType = payCurrency;
		gainCurrencyType = gainCurrency;

		// An unknown gained currency leaves the description text as it was.
		switch(gainCurrency)
		{
		case "netroleum":
			itemDescLabel.text = string.Format(LocalizationManager.GetFromKey("BUY_X_NETRINOS"), gainQnty.ToString());
			break;
		case "chipcoin":
			itemDescLabel.text = string.Format(LocalizationManager.GetFromKey("BUY_X_CHIPCOINS"), gainQnty.ToString());
			break;
		case "chipcoin_double":
			itemDescLabel.text = LocalizationManager.GetFromKey("CHIPCOIN_DOUBLER_DESC");
			break;
		case "mysterybox":
			switch(payCurrency)
			{
			case "watch_ad":
				itemDescLabel.text = LocalizationManager.GetFromKey("SHOP_WATCH_AD_DESC");
				break;
			case "fb_like":
				itemDescLabel.text = LocalizationManager.GetFromKey("SHOP_LIKE_US_DESC");
				break;
			default:
				itemDescLabel.text = string.Format(LocalizationManager.GetFromKey("BUY_X_MYSTERYBOXES"), gainQnty.ToString());
				break;
			}
			break;
		default: break;
		}

		itemNameLabel.text = LocalizationManager.GetFromKey(productId);

		// Each call adds another LocalizedUILabel bound to the product ID key.
		LocalizedUILabel localItemNameLabel = itemNameLabel.gameObject.AddComponent<LocalizedUILabel>();
		localItemNameLabel.localizationKey = productId;

		// For "real" the price text is left for RefreshPrices; otherwise it is the plain number,
		// e.g. payQnty 250 gives "250".
		if(payCurrency == "real")
		{
			isRealCurrency = true;
		}
		else
		{
			priceLabel.text = "" + payQnty;
			isRealCurrency = false;
		}

		gainImg.mainTexture = gainItemImg;

		// A null or empty tagline hides the tagline object.
		if(tagline != null && tagline != string.Empty)
		{
			taglineObject.SetActive(true);
			taglineLabel.text = LocalizationManager.GetFromKey(tagline);
		}
		else
		{
			taglineObject.SetActive(false);
		}
		RefreshPrices();
		SetupButtonLayout();
	}
	void SetupButtonLayout()
	{
		// These defaults suit the "real" and default cases, which show no icon; the currencies
		// with an icon move the label right and narrow it to make room for the icon.
		priceLabel.transform.localPosition = Vector3.zero;
		priceLabel.width = 255;
		switch(payCurrencyType)
		{
		case "chipcoin":
			payImg.enabled = true;
			// Every texture lookup checks the manager, the array and its length, so a missing
			// entry keeps the previous texture. Icon/button indices: chipcoin 0/4, netroleum 1/1,
			// fb_like 2/3, real button 2, default button 0.
			if(NGUIManager.instance != null && NGUIManager.instance.popupCurrencyIcons != null && NGUIManager.instance.popupCurrencyIcons.Length > 0 && NGUIManager.instance.popupCurrencyIcons[0] != null)
			{
				payImg.mainTexture = NGUIManager.instance.popupCurrencyIcons[0];
			}
			if(NGUIManager.instance != null && NGUIManager.instance.popupButtons != null && NGUIManager.instance.popupButtons.Length > 4 && NGUIManager.instance.popupButtons[4] != null)
			{
				buttonTexture.mainTexture = NGUIManager.instance.popupButtons[4];
			}
			priceLabel.transform.localPosition = new Vector3(7, 0, 0);
			priceLabel.width = 165;
			priceLabel.color = new Color32(77, 37, 0, 255);
			break;
		case "netroleum":
			payImg.enabled = true;
			if(NGUIManager.instance != null && NGUIManager.instance.popupCurrencyIcons != null && NGUIManager.instance.popupCurrencyIcons.Length > 1 && NGUIManager.instance.popupCurrencyIcons[1] != null)
			{
				payImg.mainTexture = NGUIManager.instance.popupCurrencyIcons[1];
			}
			if(NGUIManager.instance != null && NGUIManager.instance.popupButtons != null && NGUIManager.instance.popupButtons.Length > 1 && NGUIManager.instance.popupButtons[1] != null)
			{
				buttonTexture.mainTexture = NGUIManager.instance.popupButtons[1];
			}
			priceLabel.transform.localPosition = new Vector3(7, 0, 0);
			priceLabel.width = 165;
			priceLabel.color = new Color32(65, 35, 100, 255);
			break;
		case "fb_like":
			payImg.enabled = true;
			if(NGUIManager.instance != null && NGUIManager.instance.popupCurrencyIcons != null && NGUIManager.instance.popupCurrencyIcons.Length > 2 && NGUIManager.instance.popupCurrencyIcons[2] != null)
			{
				payImg.mainTexture = NGUIManager.instance.popupCurrencyIcons[2];
			}
			if(NGUIManager.instance != null && NGUIManager.instance.popupButtons != null && NGUIManager.instance.popupButtons.Length > 3 && NGUIManager.instance.popupButtons[3] != null)
			{
				buttonTexture.mainTexture = NGUIManager.instance.popupButtons[3];
			}
			priceLabel.transform.localPosition = new Vector3(14, 0, 0);
			priceLabel.width = 200;
			priceLabel.color = new Color32(255, 255, 255, 255);
			break;
		case "real":
			payImg.enabled = false;
			if(NGUIManager.instance != null && NGUIManager.instance.popupButtons != null && NGUIManager.instance.popupButtons.Length > 2 && NGUIManager.instance.popupButtons[2] != null)
			{
				buttonTexture.mainTexture = NGUIManager.instance.popupButtons[2];
			}
			priceLabel.color = new Color32(77, 37, 0, 255);
			break;
		default: 
			payImg.enabled = false;
			if(NGUIManager.instance != null && NGUIManager.instance.popupButtons != null && NGUIManager.instance.popupButtons.Length > 0 && NGUIManager.instance.popupButtons[0] != null)
			{
				buttonTexture.mainTexture = NGUIManager.instance.popupButtons[0];
			}
			priceLabel.color = new Color32(2, 59, 59, 255);
			break;
		}

	}
	public void RefreshPrices()
	{
		// Later steps override earlier ones. The store price is set first, the fb_like and
		// watch_ad text replaces it, and an active doubler replaces everything; for example, a
		// chipcoin_double sold for "real" with the doubler on shows ACTIVE.
		if(isRealCurrency)
		{
			priceLabel.text = InAppHandler.getPriceLabel(itunesProductId, androidProductId);
		}
		switch(payCurrencyType){
		case "fb_like":
			priceLabel.text = LocalizationManager.GetFromKey("SHOP_LIKE_US_BUTTON");
			// Once the like is recorded, the button shows CLAIMED instead of the request text.
			if(SocialManager.likesMe)
			{
				priceLabel.text = LocalizationManager.GetFromKey("CLAIMED");
			}
			break;
		case "watch_ad":
			priceLabel.text = LocalizationManager.GetFromKey("SHOP_WATCH_AD_BUTTON");
			break;
		default: break;
		}
		if(gainCurrencyType == "chipcoin_double" && Statistics.coinDoubler)
		{
			priceLabel.text = LocalizationManager.GetFromKey("ACTIVE");
		}
	}
}
