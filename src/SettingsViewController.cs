/*
 * Runs a settings screen. On start it fills a language popup from a cached or downloaded JSON list
 * and asks for confirmation before switching language. On each enable it loads the music, sound,
 * recording and facecam flags from PlayerPrefs into check marks, and hides the options the
 * recording library reports as unsupported. Between enable and OnDoneButton, the check marks'
 * active state is the working copy of the settings; OnDoneButton writes all four back to
 * PlayerPrefs and everyplayOn before returning to the world map.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class SettingsViewController : MonoBehaviour
{
	public GameObject checkerBox, grid;
	public GameObject musicCheckMark, soundCheckMark, everyplayCheckMark, facecamCheckMark;
	public GameObject facecamBox;

	public UILabel headlineLabel, descriptLabel, buttonLabel, selectedLanguageLabel, achievementsLabel;
	public UIPopupList popupList;
	public GameObject languageButton;

	public List<string> languageKeys = new List<string>();
	public static bool everyplayOn = false;

	string languageResponse;
	bool isStarted;
	public UITexture achievementIcon;
	public Texture[] achievementTextures;

	/// <summary>
	/// Set in Awake, so it points at the most recently awakened instance.
	/// </summary>
	public static SettingsViewController instance = null;
	void Awake() {
		instance = this;
	}
	void Start() {
		StartCoroutine(LoadLanguages());
	}
	IEnumerator LoadLanguages () {
		selectedLanguageLabel.text = LocalizationManager.GetFromKey("LANGUAGE_"+LocalizationManager.currentLanguage);
		// A cache miss triggers a download; languageResponse is only filled on that path.
		JSONNode languageJson = APIManager.cacheFileCheck ("languages");
		if (languageJson == null) {
			WWW request = new WWW("http://api.game.example/languages/testing");
			yield return request;
			
			languageJson = APIManager.loadFromCachefile(request, "languages", false);
			if (languageJson != null)
				languageResponse = languageJson.ToString();
		}
		if (languageJson != null) {
			languageKeys.Clear();
			// Keys are added in the same order as their popup items, so the i-th popup item maps
			// to languageKeys[i] in the change handler.
			for (int i = 0; i < languageJson.Count; i++) {
				// The dictionary key order decides the order of the popup.
				string key = languageJson.Keys.ToArray()[i];
				languageKeys.Add(key);
				popupList.items.Add(LocalizationManager.GetFromKey("LANGUAGE_"+key));
			}
		}


		// The handler is registered even when no JSON was loaded; languageKeys is then empty, so
		// the language is never changed, but the label can still update.
		EventDelegate.Add ( popupList.onChange, delegate () {


			// The shown text is mapped back to an index; if two languages localize to the same
			// text, IndexOf returns the first.
			int index = popupList.items.IndexOf(popupList.value);
			if(index >= 0 && index < languageKeys.Count)
			{
				string language = languageKeys[index];
				if(LocalizationManager.currentLanguage != language)
				{
					// The switch waits until the user confirms the popup; picking the current
					// language shows no popup.
					Action confirmAction = delegate {
						LocalizationManager.changeLanguage(language);	
					};
					NGUIManager.instance.popup(LocalizationManager.GetFromKey("CHANGE_LANGUAGE_BODY"), LocalizationManager.GetFromKey("CHANGE_LANGUAGE_HEADER"), null, confirmAction);
				}
			}
			// The label changes immediately, whether or not the change is confirmed.
			if(index >= 0 && index < popupList.items.Count)
			{
				selectedLanguageLabel.text = popupList.items[index];
			}
			
		});


	}

	public void toggleVideoControls() {
				
	}
	void createCheckbox(string label) {
		GameObject checker = Instantiate(checkerBox) as GameObject;
		checker.transform.parent = grid.transform;
		checker.transform.localScale = new Vector3(2, 2, 2);
		checker.GetComponentInChildren<UILabel>().text = label;
	}
	void OnEnable() {
		// Only the recording keys get first-run defaults; a missing MusicToggle or SoundToggle key
		// reads as 0 and starts unchecked.
		if(PlayerPrefs.HasKey("EveryplayToggle") == false) {
			PlayerPrefs.SetInt("EveryplayToggle", 0);
			PlayerPrefs.SetInt("FacecamToggle", 0);
		}

		bool musicToggle = PlayerPrefs.GetInt("MusicToggle") == 1 ? true : false;
		bool soundToggle = PlayerPrefs.GetInt("SoundToggle") == 1 ? true : false;
		bool everyplayToggle = PlayerPrefs.GetInt("EveryplayToggle") == 1 ? true : false;
		bool facecamToggle = PlayerPrefs.GetInt("FacecamToggle") == 1 ? true : false;
		// The facecam preview is configured before the support checks below, and checkFacecam
		// returns early on unsupported devices.
		if(facecamToggle) {
			checkFacecam();
		}
		if(Everyplay.FaceCamIsVideoRecordingSupported() == false) {
			facecamToggle = false;
			facecamCheckMark.transform.parent.gameObject.SetActive(everyplayToggle);
		}
		if(Everyplay.IsRecordingSupported() == false) {
			everyplayToggle = false;
			everyplayCheckMark.transform.parent.parent.gameObject.SetActive(everyplayToggle);
		}

		musicCheckMark.SetActive(musicToggle);
		soundCheckMark.SetActive(soundToggle);
		everyplayCheckMark.SetActive(everyplayToggle);
		facecamCheckMark.SetActive(facecamToggle);

		everyplayOn = everyplayToggle;
		
		MenuTransition.Open(gameObject);

		// The achievements label is shown only when there is no signed-in local user (id null,
		// empty or "0").
		if(Social.localUser.id != null && Social.localUser.id != string.Empty && Social.localUser.id != "0")
		{
			achievementsLabel.gameObject.SetActive(false);
		} else {
			achievementsLabel.gameObject.SetActive(true);
		}
			
		Everyplay.SetDisableSingleCoreDevices(true);
		Everyplay.SetLowMemoryDevice(true);

		facecamBox.SetActive(Everyplay.FaceCamIsVideoRecordingSupported());

		achievementIcon.mainTexture = achievementTextures[1];
	}
	public void OnMusicCheck() {
		// The check mark's activeInHierarchy is read as the current state, so it reads false
		// whenever a parent is inactive.
		musicCheckMark.SetActive(!musicCheckMark.activeInHierarchy);
		AudioSystem.setSettings(soundCheckMark.activeInHierarchy, musicCheckMark.activeInHierarchy);
	}
	public void OnSoundCheck() {
		soundCheckMark.SetActive(!soundCheckMark.activeInHierarchy);
		AudioSystem.setSettings(soundCheckMark.activeInHierarchy, musicCheckMark.activeInHierarchy);
		AudioSystem.PlayByKey("ccb_ingame_BlockLanding", false, false);
	}
	public void OnEveryplayCheck() {
		everyplayCheckMark.SetActive(!everyplayCheckMark.activeInHierarchy);
		// Turning recording off also clears facecam, and OnFacecamCheck turns recording on, so
		// facecam is never checked without recording.
		if(everyplayCheckMark.activeInHierarchy == false) {
			facecamCheckMark.SetActive(false);
		}
	}
	void checkFacecam()
	{
		if( Everyplay.FaceCamIsVideoRecordingSupported() == false ) {
			return;
		}
		Everyplay.FaceCamRequestRecordingPermission();
		Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.BottomRight);
		Everyplay.FaceCamSetPreviewScaleRetina(true);
		Everyplay.FaceCamSetPreviewBorderWidth(2);
		// Idiom 1 gets a 96-wide preview offset 22, and all others get 48 offset 12.
		if( Everyplay.GetUserInterfaceIdiom() == 1 ) { // ipad
			Everyplay.FaceCamSetPreviewSideWidth(96);
			Everyplay.FaceCamSetPreviewPositionX(22);
			Everyplay.FaceCamSetPreviewPositionY(22);
		} else { // iphone
			
			Everyplay.FaceCamSetPreviewSideWidth(48);
			Everyplay.FaceCamSetPreviewPositionX(12);
			Everyplay.FaceCamSetPreviewPositionY(12);
		}
	}
	public void OnFacecamCheck() {
		facecamCheckMark.SetActive(!facecamCheckMark.activeInHierarchy);
		if(facecamCheckMark.activeInHierarchy) {
			everyplayCheckMark.SetActive(true);
			checkFacecam();
		}
	}
	public void OnDoneButton() {
		// Check mark states become 1 or 0 and overwrite all four stored flags.
		int musicToggle = (musicCheckMark.activeInHierarchy) ? 1 : 0;
		int soundToggle = (soundCheckMark.activeInHierarchy) ? 1 : 0;
		int everyplayToggle = (everyplayCheckMark.activeInHierarchy) ? 1 : 0;
		int facecamToggle = (facecamCheckMark.activeInHierarchy) ? 1 : 0;
		PlayerPrefs.SetInt("MusicToggle", musicToggle);
		PlayerPrefs.SetInt("SoundToggle", soundToggle);
		PlayerPrefs.SetInt("EveryplayToggle", everyplayToggle);
		PlayerPrefs.SetInt("FacecamToggle", facecamToggle);

		everyplayOn = everyplayToggle == 1;

		NGUIManager.instance.closeScreen();
		NGUIManager.instance.LoadWorldMap();
	}
	public void LoginToGamecenter()
	{
		AchievementManager.LoginSocialGamecenter();
	}
	
	/// <summary>
	/// Opens or closes the language screen from the scene bank, and does nothing if the entry is
	/// missing or null. The screen must be activated before MenuTransition.Open.
	/// </summary>
	public void ToggleLanguageButton() {
		if(NGUIManager.SceneBank != null && NGUIManager.SceneBank.ContainsKey("Screen - Language")) {
			GameObject popup = NGUIManager.SceneBank["Screen - Language"];
			if(popup != null) {
				bool enable = !popup.activeInHierarchy;
				if(enable) {
					popup.SetActive(true);
					MenuTransition.Open(popup);
				} else {
					MenuTransition.Close(popup);
				}
			}
		}
	}
}
