/*
 * Keeps an upgrade's buy button in step with its research state every frame. It hides the button
 * at level 10 or above once no research runs. Otherwise it shows either the netrino cost of
 * finishing the running research or the coin price of the next level, each with its own icon, size
 * and label color.
 */
using UnityEngine;

public class CoreUpgradeButton : MonoBehaviour {

	public CoreUpgrades upgradeTarget;
	
	void Update () {
		if(upgradeTarget == null){
			return;
		}
		
		int myLevel = CoreUpgrades.myLevelValue(upgradeTarget.upgradeType);
	
		// Deactivating the object also stops this Update, so the button stays hidden until other
		// code reactivates it.
		if(myLevel >= 10 && CoreUpgrades.secondsLeft[upgradeTarget.upgradeType] <= 0){
			// This is the max price level
			this.gameObject.SetActive(false);
		}else{

			if(CoreUpgrades.secondsLeft[upgradeTarget.upgradeType] > 0){
				// netrinosForUpgrade keys on the current level. researchUpgrade has already raised
				// that level when the research started, so this is the price for the research now
				// running.
				this.gameObject.GetComponentInChildren<UILabel>().text = CoreUpgrades.netrinosForUpgrade(upgradeTarget.upgradeType).ToString();
				this.transform.FindChild("PriceImg").GetComponent<UITexture>().mainTexture = StoreView.mainStore.itemIcons[8];
				this.transform.FindChild("PriceImg").GetComponent<UITexture>().width = 36;
				this.transform.FindChild("PriceImg").GetComponent<UITexture>().height = 36;

				Transform priceLabelTransform = this.transform.FindChild("PriceLabel");
				if(priceLabelTransform != null){
					UILabel priceLabel = priceLabelTransform.GetComponent<UILabel>();
					if(priceLabel != null){
						priceLabel.color = new Color32(2, 59, 59, 255);
					}
				}
			}else{
				this.gameObject.GetComponentInChildren<UILabel>().text = CoreUpgrades.priceForUpgrade(upgradeTarget.upgradeType).ToString();
				this.transform.FindChild("PriceImg").GetComponent<UITexture>().mainTexture = StoreView.mainStore.itemIcons[11];
				this.transform.FindChild("PriceImg").GetComponent<UITexture>().width = 40;
				this.transform.FindChild("PriceImg").GetComponent<UITexture>().height = 40;

				Transform priceLabelTransform = this.transform.FindChild("PriceLabel");
				if(priceLabelTransform != null){
					UILabel priceLabel = priceLabelTransform.GetComponent<UILabel>();
					if(priceLabel != null){
						priceLabel.color = new Color32(77, 37, 0, 255);
					}
				}
			}
		}
	}
}
