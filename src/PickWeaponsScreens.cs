/*
 * Fills in two menu screens: the pre-level panel (PickWeapons), with the level's goals, score
 * stars and a ranked friend leaderboard, and the friend-gate help panel (RequestHelpScreen). Each
 * one sets its static instance in Awake, localizes its labels through SetStrings, and rebuilds its
 * content in OnEnable from static game state such as LevelManager.activeLevel or
 * MapManager.focusNode. Both gate purchase paths run the same steps once payment succeeds: they
 * store three gatekey prefs, force the gate open, clear the server keys, redraw the map and close
 * the screen. A gate whose three gatekey prefs all give the face slots an ID is opened by CheckAll
 * as soon as the help screen is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

public class PickWeapons : MonoBehaviour, ILocalizable {
	public UITexture primaryGoalTex;
	public UILabel scoreGoalLabel;
	public UILabel secondGoalLabel;
	public UITexture secondGoalUITex;
	public GameObject timerContainer;
	public GameObject turnsContainer;
	
	public UILabel timerLabel;
	
	public GameObject friendScorePrefab;
	public GameObject uiGrid;
	public GameObject fbButton;
	public UILabel headline;
	public GameObject connected;
	public GameObject disconnected;
	
	
	/// <summary>
	/// Awake assigns this, so it points at whichever PickWeapons object awoke most recently.
	/// </summary>
	public static PickWeapons instance;
	public UILabel leaderboardDesc;
	public Texture[] popupPics;
	
	public	UITexture[] stars;
	public	UITexture[] stars_foreground;
	
	void ILocalizable.SetStrings() {
		leaderboardDesc.text = LocalizationManager.GetFromKey("LEADERBOARD_CONNECT_DESC");
	}
	
	void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Each star fills by the fraction of its own score band, so the bands must rise (s1 &lt; s2
	/// &lt; s3). For example, with s1=1000, s2=2000, s3=3000 and score=1500, star 0 is 1.5 clamped
	/// to 1 (full, foreground shown), star 1 is 500/1000 = 0.5 (half filled) and star 2 is
	/// -500/1000 clamped to 0 (left empty).
	/// </summary>
	private void RefreshStars(float score, float s1, float s2, float s3) {
		// Everything is cleared first because the screen is reused, so stars from the previous
		// level must not linger.
		for (var i = 0; i < stars_foreground.Length; i++) {
			stars_foreground[i].gameObject.SetActive(false);
		}
		
		for (var i = 0; i < stars.Length; i++) {
			stars[i].fillAmount = 0;
		}
		
		var star = new float[3];
		star[0] = Mathf.Clamp(score / s1, 0f, 1f);
		star[1] = Mathf.Clamp((score - s1) / (s2 - s1), 0f, 1f);
		star[2] = Mathf.Clamp((score - s2) / (s3 - s2), 0f, 1f);
		
		// The loop reads exactly three entries of stars and stars_foreground, so both arrays need
		// at least three elements.
		for (var i = 0; i < 3; i++) {
			if ( star[i] != 0 ) {
				stars[i].fillAmount = star[i];
				if ( star[i] >= 1.0 ) {
					stars_foreground[i].gameObject.SetActive(true);
				}
			}
		}
	}
	
	public void ReturnHome() {
		MenuManager.mainMenuManager.ChangeState ((int)MenuManager.States.WorldMap, "Screen - Map");
	}
	
	/// <summary>
	/// When the tutorial flag skips character selection, a new game starts at once and the
	/// team-selection screen is bypassed.
	/// </summary>
	public void GotoCharacterSelect() 
	{
		if (TutorialManager.skipCharacterselection)
		{
			Logic.mainLogic.NewGame();
		}
		else
		{
			// we don't want continuous spinning if player goes to character spin again
			TeamSelectSetup.keepCurrentResult = false;
			MenuManager.mainMenuManager.ChangeState ((int)MenuManager.States.TalbeniaSelect, "Screen - Team Selection");
		}
	}
	
	/// <summary>
	/// The screen does nothing without an active level, because every step below reads
	/// LevelManager.activeLevel.
	/// </summary>
	public void OnEnable() {
		if ( LevelManager.activeLevel == null ) return;
		
		// Update active page for character helpscreen
		CharacterInfoScreen.returnPage = (int) MenuManager.States.WeaponsSelect;
		CharacterInfoScreen.returnPageString = gameObject.name;
		
		NGUImap.togglePath(false);
		if (SocialManager.AuthedRecord()) {
			connected.SetActive(true);
			disconnected.SetActive(false);
		} else {
			connected.SetActive(false);
			disconnected.SetActive(true);
		}
		
		// Arms a respin for the next visit to team selection, the counterpart of the
		// keepCurrentResult reset in GotoCharacterSelect.
		TeamSelectSetup.armRespin = true;
		
		headline.text = string.Format(LocalizationManager.GetFromKey("PROWEAPONS_HEADER"), LevelManager.activeLevel.levelNumberBadge);
		
		MenuTransition.Open(gameObject);
		RefreshStars(LevelManager.activeLevel.playerScores(), LevelManager.activeLevel.completionScoreGoal, LevelManager.activeLevel.completionScoreTwoStar, LevelManager.activeLevel.completionScoreThreeStar);
		
		// Old leaderboard rows are removed before new ones are built. Unity's Destroy takes effect
		// at frame end, so those rows still exist while the loop below runs.
		foreach (Transform t in uiGrid.transform) {
			Destroy(t.gameObject);
		}
		
		// The list is copied so that appending the player's own entry leaves the level's
		// friendScores unchanged.
		var fsList = new List<FriendScoreEntry>(LevelManager.activeLevel.friendScores);
		// Incorporate player in score list:
		var self = new FriendScoreEntry() { score = LevelManager.activeLevel.playerScores(), friendname = "You", fbid = SocialManager.FacebookIdentifier() };
		fsList.Add(self);
	
		// OrderByDescending is a stable sort, so when a friend ties the player the friend stays
		// above "You", since the player was appended last.
		fsList = fsList.OrderByDescending(x => x.score).ToList();
		
		for (int i = 0; i < fsList.Count; i++) {
			var go = Instantiate(friendScorePrefab) as GameObject;
			go.transform.parent = uiGrid.transform;
			go.transform.localScale = friendScorePrefab.transform.localScale;
			
			go.transform.FindChild("FriendName").GetComponent<UILabel>().text = fsList[i].friendname;
			go.transform.FindChild("Scoreline").GetComponent<UILabel>().text = ""+fsList[i].score;
			
			// The rank shown is the 1-based position after sorting.
			go.transform.FindChild("star_img").FindChild("position").GetComponent<UILabel>().text = ""+(i+1);
			
			var faceTag = go.transform.GetComponentInChildren<FBPlayerFace>();
			
			if (faceTag != null) {
				faceTag.forceID(fsList[i].fbid);
			}

			var dscript = go.GetComponent<UIDragScrollView>();
			var uisv = uiGrid.transform.parent.GetComponent<UIScrollView>();
			
			// The grid is repositioned and the scroll view reset on every iteration, so the layout
			// stays current as each row is added.
			uiGrid.GetComponent<UIGrid>().Reposition();
			
			if ( dscript != null && uisv != null){
				dscript.scrollView = uisv;
				uisv.ResetPosition();
			}
		}
		
		// A second reset after a short delay re-anchors the scroll view once the destroyed rows
		// are gone and the grid has settled.
		StartCoroutine(ResetScrollView(0.01f));


		// new icons
		var icon = HudCommander.instance.levelGoalIcons[3];
		var iconText = "100 %";
		
		if (LevelManager.activeLevel.levelMode == LevelModes.Coingain) {
			iconText = "0/"+LevelManager.activeLevel.secondGoalCoinsAmount;
		}
		
		if (LevelManager.activeLevel.levelMode == LevelModes.UseChar) {
			iconText = "0/"+LevelManager.activeLevel.secondGoalActivationCount;
		}
		
		if (LevelManager.activeLevel.levelMode == LevelModes.Crypto) {
			iconText = "0/"+LevelManager.activeLevel.secondGoalCryptoglyphs;
		}
		
		// A non-zero pop amount overrides the text set by the mode checks above, and only the Bug
		// check after it can override it again.
		if (LevelManager.activeLevel.secondGoalPopAmount != 0) {
			iconText = "0/" + LevelManager.activeLevel.secondGoalPopAmount;
		}

		if (LevelManager.activeLevel.levelMode == LevelModes.Bug) {
			iconText = "0/" + LevelManager.activeLevel.secondGoalBugsToHunt;
			icon = HudCommander.instance.levelGoalIcons[17];
		}
		
		// The pop icon defaults to index 11, and pop colors 0 to 2 choose a specific icon. Any
		// other color keeps 11.
		if ( LevelManager.activeLevel.secondGoalPopAmount != 0 ) {
			icon = HudCommander.instance.levelGoalIcons[11];
			
			switch (LevelManager.activeLevel.secondGoalPopColor) {
				case 0: icon = HudCommander.instance.levelGoalIcons[0]; break;
				case 1: icon = HudCommander.instance.levelGoalIcons[9]; break;
				case 2: icon = HudCommander.instance.levelGoalIcons[10]; break;
			}
		}
		
		if ( LevelManager.activeLevel.levelMode == LevelModes.UseChar ) {
			// Activation names outside these four cases keep whatever icon was chosen before.
			switch (LevelManager.activeLevel.secondGoalActivation) {
				case "00_E_ORANGE": icon = HudCommander.instance.levelGoalIcons[4]; break;
				case "01_PRIMER_BLUE": icon = HudCommander.instance.levelGoalIcons[6]; break;
				case "03_OC_GREEN": icon = HudCommander.instance.levelGoalIcons[5]; break;
				case "05_BOT_PURPLE": icon = HudCommander.instance.levelGoalIcons[7]; break;
			}
		}
		
		if ( LevelManager.activeLevel.levelMode == LevelModes.Coingain ) {
			icon = HudCommander.instance.levelGoalIcons[8];
		}
		
		// A non-zero cryptoglyph count is checked last, so it overrides every earlier icon choice.
		if ( LevelManager.activeLevel.secondGoalCryptoglyphs != 0 ) {
			icon = HudCommander.instance.levelGoalIcons[2];
		}
		
		// Both limit containers are hidden first so that at most the one matching levelLimit is
		// shown.
		timerContainer.gameObject.SetActive(false);
		turnsContainer.gameObject.SetActive(false);
	
		if ( LevelManager.activeLevel.levelLimit == LevelLimits.Timelimit ) {
			timerContainer.gameObject.SetActive(true);
			timerLabel.text = ""+LevelManager.activeLevel.timeLimit;
		}
		
		if ( LevelManager.activeLevel.levelLimit == LevelLimits.Turnbased ) {
			turnsContainer.gameObject.SetActive(true);
			timerLabel.text = ""+LevelManager.activeLevel.turnLimit;
		}
		
		scoreGoalLabel.text = ""+LevelManager.activeLevel.completionScoreGoal;
			
		secondGoalUITex.mainTexture = icon;
		secondGoalLabel.text = iconText;
	
	}
	
	private IEnumerator ResetScrollView(float delay) {
		yield return new WaitForSeconds(delay);
		
		var scrollView = uiGrid.transform.parent.GetComponent<UIScrollView>();
		
		if (scrollView != null) scrollView.ResetPosition();
	}
}


/// <summary>
/// Shows the three friend slots of the focused map gate and offers to open it with in-game currency
/// or an in-app purchase. It also shows the unlock countdown every frame.
/// </summary>
public class RequestHelpScreen : MonoBehaviour, ILocalizable {
	public UILabel headlineLabel;
	public UILabel descrLabel;
	public UILabel requestLabel;
	public UILabel buyAllLabel;
	
	public UILabel timerDescLabel;
	public UILabel timerLabel;
	
	public List<GameObject> buySlotButtons;
	
	public FBPlayerFace[] friendFaces;
	
	private int slotsBought;
	private bool blockIAP;
	
	public Texture defaultFaceTexture;
	
	public Texture[] popupPics;
	
	public static RequestHelpScreen instance;
	
	void ILocalizable.SetStrings() {
		headlineLabel.text = LocalizationManager.GetFromKey("REQUEST_HELP_HEADER");
		descrLabel.text = LocalizationManager.GetFromKey("REQUEST_HELP_DESC");
		requestLabel.text = LocalizationManager.GetFromKey("BUTTON_REQUEST_HELP");
		
		// SetStrings hides the buy-slot buttons, and OnEnable shows them again.
		foreach (var go in buySlotButtons) {
			go.SetActive(false);
		}
		
		// OnEnable overwrites this label with the in-app price label.
		buyAllLabel.text = LocalizationManager.GetFromKey("FRIEND_GATE_SKIP_BUTTON")+Economy.openFriendGatePrice.ToString();
		
		timerDescLabel.text = LocalizationManager.GetFromKey("REQUEST_HELP_TIMER_DESC");
	}
	
	void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Returns at the first face slot with a null or empty forceFBID. Only when all slots have one
	/// does it open the gate, clear the server keys, repopulate the map and close the screen.
	/// </summary>
	public void CheckAll() {
		foreach (var item in friendFaces) {
			if (item.forceFBID == null || item.forceFBID == string.Empty) {
				return;
			}
			else {
				Debug.Log("I found "+item.forceFBID);
			}
		}
		
		NGUImap.currentGate.forceGateOpen();
		NGUImap.instance.redrawMapArmed = true;
		StartCoroutine(clearOldKeys());
		NGUImap.instance.popuplateMap();
		NGUIManager.instance.closeScreen();
	}
	
	/// <summary>
	/// Payment takes two steps. A confirmation popup shows the price, and its callback deducts the
	/// currency. Only when RemoveNetrinos reports success is the unlock popup shown, and its OK
	/// callback stores three "paid" gatekeys and opens the gate.
	/// </summary>
	public void PurchaseAllFriendSlots() {
		System.Action transactionProceed = delegate() {
			if (Statistics.globalStats.RemoveNetrinos(Economy.openFriendGatePrice, true)) {					
				NGUIManager.instance.popup(LocalizationManager.GetFromKey("UNLOCK_LEVEL_POPUP_DESC"),
							LocalizationManager.GetFromKey("UNLOCK_LEVEL_POPUP_HEADER"),
							popupPics[0], delegate {
					Debug.Log(MapManager.focusNode);
					// These keys follow the same gatekey_<gateID>_<slot> pattern that OnEnable
					// reads back into the face slots.
					PlayerPrefs.SetString("gatekey_"+MapManager.focusNode.gateID+"_1", "paid");
					PlayerPrefs.SetString("gatekey_"+MapManager.focusNode.gateID+"_2", "paid");
					PlayerPrefs.SetString("gatekey_"+MapManager.focusNode.gateID+"_3", "paid");
					MapManager.focusNode.forceGateOpen();
							
					NGUImap.instance.redrawMapArmed = true;
							
					StartCoroutine(clearOldKeys());
							
					NGUImap.instance.popuplateMap();
					NGUIManager.instance.closeScreen();
							
					NotificationManager.RemoveNotification("friend_gate_waited");
				},false, "Ok!", null, false, false, 0,0,-1,-1, false, false, -1f, false, true);
			}
		};
		
		NGUIManager.instance.popup(LocalizationManager.GetFromKey("PURCHASE_FRIEND_GATE_BODY"),
						LocalizationManager.GetFromKey("PURCHASE_FRIEND_GATE_HEADER"),
						NGUIManager.instance.popupLabelIcons[5]
						, transactionProceed, false, Economy.openFriendGatePrice.ToString(), null, false, true, 0, 1, -1, 1, false, false, -1f, false, false);
	}
	
	public void PurchaseAllFriendSlotsIAP() {
		// 	Hook up callback first
		InAppHandler.instance.storeAction = delegate() {
				NGUIManager.instance.popup(LocalizationManager.GetFromKey("UNLOCK_LEVEL_POPUP_DESC"),
					LocalizationManager.GetFromKey("UNLOCK_LEVEL_POPUP_HEADER"),
					popupPics[0], delegate {
					Debug.Log(MapManager.focusNode);
					PlayerPrefs.SetString("gatekey_"+MapManager.focusNode.gateID+"_1", "paid");
					PlayerPrefs.SetString("gatekey_"+MapManager.focusNode.gateID+"_2", "paid");
					PlayerPrefs.SetString("gatekey_"+MapManager.focusNode.gateID+"_3", "paid");
					MapManager.focusNode.forceGateOpen();
							
					NGUImap.instance.redrawMapArmed = true;
							
					StartCoroutine(clearOldKeys());

					
					NGUImap.instance.popuplateMap();
					NGUIManager.instance.closeScreen();
					
					NotificationManager.RemoveNotification("friend_gate_waited");
				},false, "Ok!", null, false, true, 0, 0, -1, -1, false, false, -1f, false, true);
			};
			
		InAppHandler.instance.purchaseItem("Friend_slot_1_PurchaseIAP_A", "veldaro_friend_slot_1_purchase_iap_b");
	}
	
	/// <summary>
	/// Posts the player's identifier to the backend to clear gift keys, waits for the response,
	/// then refreshes the inbox badge. Callers start it as a coroutine on this component.
	/// </summary>
	public IEnumerator clearOldKeys() {
		var form = new WWWForm();
		form.AddField("userid", SocialManager.FacebookIdentifier());
		
		var urlFetch = new WWW("http://api.game-backend.example/playergift_clearkeys", form);
		
		yield return urlFetch;
		
		Debug.Log("KILL : "+urlFetch);
		
		InboxBadge.instance.refreshBadge();
	}
	
	/// <summary>
	/// The loading screen is hidden on any focus change, whether focus is gained or lost.
	/// </summary>
	void OnApplicationFocus(bool focusStatus) {
		NGUIManager.instance.toggleLoadingScreen(false, string.Empty);
	}
	
	/// <summary>
	/// Nothing happens without a focused map node, because every gatekey lookup needs its gateID.
	/// </summary>
	void OnEnable() {
		if (MapManager.focusNode == null) {
			return;
		}
		
		// Faces are reset to the default texture first, so slots for which no key is stored do not
		// show faces from another gate.
		foreach (var face in friendFaces) {
			face.gameObject.GetComponent<UITexture>().mainTexture = defaultFaceTexture;
		}
		
		foreach (var go in buySlotButtons) {
			go.SetActive(true);
		}
		
		// Slots 1 to 3 map to friendFaces 0 to 2, so the array needs at least three entries.
		if (PlayerPrefs.HasKey("gatekey_"+MapManager.focusNode.gateID+"_1")) {
			friendFaces[0].forceID(PlayerPrefs.GetString("gatekey_"+MapManager.focusNode.gateID+"_1"));
		}
		
		if (PlayerPrefs.HasKey("gatekey_"+MapManager.focusNode.gateID+"_2")) {
			friendFaces[1].forceID(PlayerPrefs.GetString("gatekey_"+MapManager.focusNode.gateID+"_2"));
		}
		
		if (PlayerPrefs.HasKey("gatekey_"+MapManager.focusNode.gateID+"_3")) {
			friendFaces[2].forceID(PlayerPrefs.GetString("gatekey_"+MapManager.focusNode.gateID+"_3"));
		}
		
		// CheckAll runs after the stored keys are loaded, so a gate whose slots are all filled
		// opens as soon as the screen appears.
		CheckAll();
		
		buyAllLabel.text = LocalizationManager.GetFromKey("BUTTON_BUYALL") + " ("+InAppHandler.getPriceLabel("Friend_slot_1_PurchaseIAP_A", "veldaro_friend_slot_1_purchase_iap_b")+")";
		
		MenuTransition.Open(gameObject);
	}
	
	void Update() {
		// Refreshed every frame so the countdown keeps ticking while the screen is open.
		timerLabel.text = UnlockTimer.countDownText();
	}
}
