/*
 * Fills the attached UILabel with the localized text for an upper-cased key, refreshing it in
 * Awake and on every enable.
 */
using UnityEngine;

public class LocalizedUILabel : MonoBehaviour {
	public string localizationKey;
	private UILabel uiLabel;
	// Use this for initialization
	void Awake () {
		uiLabel = GetComponent<UILabel>();
		LocalizeLabel(localizationKey);
	}
	
	void OnEnable () {
		LocalizeLabel (localizationKey);
	}
	
	public void LocalizeLabel (string key) {
		if (key == null || uiLabel == null)
			return;
		
		// When the lookup returns the key unchanged, fixed text replaces it for one key only.
		uiLabel.text = LocalizationManager.GetFromKey(key.ToUpper());
		//internet issues
		if (uiLabel.text == key.ToUpper () && key.ToUpper () == "HOME_ENTER_INTERNET")
			uiLabel.text = "ENTER THE INTERWEBS!";
	}
}
