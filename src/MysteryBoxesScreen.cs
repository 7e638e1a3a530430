/*
 * Runs the mystery-box screen. It shows up to three boxes and opens one per tap with an animation.
 * Each opening draws a weighted random prize from a container list and passes the grant to a
 * popup. Awake caches each box's child widgets and starts loading that list from the server, a
 * saved copy or a bundled file. refreshBoxes sets how many boxes show and makes the first opening
 * free; later openings cost netrinos through a price popup. The freeChest flag gates every
 * opening: unlockChest sets it, pickedBox consumes it, and the screen closes once as many boxes
 * are opened as were shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
     /// <summary>
     /// One prize entry parsed from the container list's data array: contains_type picks the reward
     /// and icon, contains_qty the amount, and rarity_weight its share of the 0 to 99 roll.
     /// </summary>
     public class MysteryBoxContainer 
    {
        public string description = string.Empty;
        /// <summary>
        /// Filled from the special_pool key; only entries whose value equals the current
        /// mysteryPool take part in a draw, an empty value for the normal pool and santa for the
        /// holiday one.
        /// </summary>
        public string randompool = string.Empty;
        public string contains_type = string.Empty;
        public int contains_qty;
        public int rarity_weight;
    }

public class MysteryBoxesScreen : MonoBehaviour, ILocalizable
{	
	/// <summary>
	/// Set to the most recent instance in Awake.
	/// </summary>
	public static MysteryBoxesScreen mysteryBoxManager;
	
	[HideInInspector]
	public bool freeChest;
	
	[HideInInspector]
	public bool chestPicked;
	
    /// <summary>
    /// Compared with each container's randompool in GetRewardFromPool; OnEnable sets it from
    /// isHoliday.
    /// </summary>
    private static string mysteryPool = string.Empty;

    /// <summary>
    /// Read in OnEnable and pickReward to choose the background, the prize pool and the popup
    /// overlay.
    /// </summary>
    public static bool isHoliday;

    #region Localization
	void ILocalizable.SetStrings(){
		headlineLabel.text = LocalizationManager.GetFromKey("FREE_MBOX_HEADER");
		descLabel.text = LocalizationManager.GetFromKey("FREE_MBOX_DESC");
        headlineLabelHoliday.text = LocalizationManager.GetFromKey("FREE_MBOX_HEADER");
	}
	#endregion
	
	#region Unity Stuff
	void Awake(){
        mysteryBoxManager = this;
		for(int i = 0; i < 3; i++){
			// Children are found by name (MB1 root to MB3 root holding MysteryBox_1 to
			// MysteryBox_3), so index i holds box i+1, and its effect, price label and prize slot
			// share that index.
			mysteryBoxes[i] = transform.FindChild("MB" + (i+1) + " root").FindChild("MysteryBox_" + (i+1)).GetComponent<UITexture>();
            selectedEffects[i] = transform.FindChild("MB" + (i+1) + " root").FindChild("selected_effect").gameObject;
			priceLabels[i] = transform.FindChild ("UIPriceLabel_" + (i+1)).GetComponent<UILabel>();
			containTexs[i] = transform.FindChild ("container_" + (i+1)).GetComponent<UITexture>();
			// Price labels stay hidden until OpenBoxAction shows them for boxes that are still
			// unopened.
			priceLabels[i].gameObject.SetActive(false);
		}
        NGUIManager manager = transform.parent.GetComponent<NGUIManager>();
        // Started on the parent NGUIManager so the load is not tied to this object staying active;
        // until it finishes the pool is empty and OpenChestDelay waits.
        manager.StartCoroutine(this.LoadContainersFromServer());
    }
	
	void OnEnable(){
        MenuTransition.Open(this.gameObject);
		// Idle animations get fresh random offsets each time the screen is shown.
		StartCoroutine(RandomizeAnimationOffsets());

        if (isHoliday) {
            this.backgroundHoliday.SetActive(true);
            this.background.SetActive(false);
            // The holiday draw only uses containers whose special_pool is santa.
            MysteryBoxesScreen.mysteryPool = "santa";
        } else {
            this.backgroundHoliday.SetActive(false);
            this.background.SetActive(true);
            MysteryBoxesScreen.mysteryPool = string.Empty;
        }
	}
	
	#endregion
	
	#region Miscellaneous
	/// <summary>
	/// Grants one opening by setting freeChest just before pickedBox consumes it; pickedBox also
	/// stores this method as the popup success call when no opening is free.
	/// </summary>
	public void unlockChest(GameObject chest){
        freeChest = true;
		pickedBox(chest);
		
		SocialManager.instance.pushMysterybox();
		
    }
	
	/// <summary>
	/// Records achievement progress and analytics, draws a prize, shows its icon in the chosen
	/// box's slot and opens the prize popup; the reward itself is only in rewardCallback, which is
	/// handed to the popup.
	/// </summary>
	void pickReward(GameObject chest){
		
		AchievementManager.instance.trackProgress("mysterybox",1);
		
        // analytics
        GA.API.Design.NewEvent("mysterybox:open");
	
		//pick the prize for the opened mystery box
		MysteryBoxContainer prizeBox = GetRewardFromPool();
		
		// Finds the slot of the tapped box by comparing its UITexture with the cached boxes; i
		// then indexes containTexs.
		int i = 0;
		for (i = 0; i < mysteryBoxes.Length; i++){
			if(chest.GetComponent<UITexture>() == mysteryBoxes[i]){ break; }
		}
		
		containTexs[i].gameObject.SetActive(true);
		
		//which icon to show depending on the prize that was received.
		string resultString = string.Empty;
		Texture2D prizeIconTex = null;
		System.Action rewardCallback = null;
		
		// A quantity above one picks the plural key, e.g. 3 chipcoins uses PLURAL_chipcoins and 1
		// uses SINGULAR_chipcoins.
		if(prizeBox.contains_qty > 1){ 
			resultString = LocalizationManager.GetFromKey("PLURAL_" + prizeBox.contains_type); 
		} else{ 
			resultString = LocalizationManager.GetFromKey("SINGULAR_" + prizeBox.contains_type); 
		}
		
		// analytics
        GA.API.Design.NewEvent("mysterybox:prize:"+prizeBox.contains_type+":"+prizeBox.contains_qty);

        // A type not listed here leaves prizeIconTex and rewardCallback null.
        switch (prizeBox.contains_type)
        {
            case "chipcoins":
                {
                    prizeIconTex = Resources.Load<Texture2D>("storeicons/coins_xxs");
                    // The delegates capture prizeBox, so the grant uses this draw's type and
                    // quantity whenever the callback runs.
                    rewardCallback = delegate { Statistics.globalStats.AddCoins(prizeBox.contains_qty, true); };
                    break;
                }
            case "life":
                {
                    prizeIconTex = Resources.Load<Texture2D>("storeicons/Heart");
                    // One life is gained whatever contains_qty says.
                    rewardCallback = delegate { LivesManager.gainLife(); };
                    break;
                }
            case "netroleum":
                {
                    prizeIconTex = Resources.Load<Texture2D>("storeicons/Nutrinos_xxs");
                    rewardCallback = delegate { Statistics.globalStats.AddNetrinos(prizeBox.contains_qty); };
                    break;
                }
            case "pro_hammer":
                {
                    prizeIconTex = Resources.Load<Texture2D>("coreicons/Core_Illustration_Power_E");
                    rewardCallback = delegate { PowerWeapCharacter.winTokens(prizeBox.contains_type, prizeBox.contains_qty); };
                    break;
                }
            case "pro_atoms":
                {
                    prizeIconTex = Resources.Load<Texture2D>("coreicons/Core_Illustration_Power_NYA");
                    rewardCallback = delegate { PowerWeapCharacter.winTokens(prizeBox.contains_type, prizeBox.contains_qty); };
                    break;
                }
            case "pro_timebomb":
                {
                    prizeIconTex = Resources.Load<Texture2D>("coreicons/Core_Illustration_Power_KAI");
                    rewardCallback = delegate { PowerWeapCharacter.winTokens(prizeBox.contains_type, prizeBox.contains_qty); };
                    break;
                }
        }

        // The popup overlay argument differs between the holiday and normal screens.
        int charFrogMenuOverlay = ((isHoliday) ? 11 : 4);

        NGUIManager.instance.popup(string.Format(LocalizationManager.GetFromKey("MBOX_PRIZE_POPUP_DESC"), prizeBox.contains_qty, resultString), LocalizationManager.GetFromKey("MBOX_PRIZE_POPUP_HEADER"), prizeIconTex, rewardCallback, false, LocalizationManager.GetFromKey("MBOX_PRIZE_POPUP_BUTTON"), null, false, false, charFrogMenuOverlay, 0, -1, -1, false, false, -1f, false, false);
		// The slot activated above keeps this icon until refreshBoxes hides it.
		containTexs[i].mainTexture = prizeIconTex;
	}
	
	/// <summary>
	/// Runs a full opening: colliders off, wait for the idle cycle to end, explode animation and
	/// sound, wait for the pool, then OpenBoxAction and colliders back on.
	/// </summary>
	IEnumerator OpenChestDelay(GameObject chest){
		ToggleChestColliders(false);
		float delay = 0f;
		if(chest.animation["mysterybox_idle"] != null){
			// Time left in the current idle cycle; with length 2 and time 5.5, 5.5 % 2 is 1.5 and
			// the delay is 0.5 seconds.
			delay = chest.animation["mysterybox_idle"].length - chest.animation["mysterybox_idle"].time % chest.animation["mysterybox_idle"].length;
		}
		yield return new WaitForSeconds(delay);
		// ClampForever holds the last explode frame instead of looping.
		chest.animation.wrapMode = WrapMode.ClampForever;
		chest.animation.Play("mysterybox_explode");
		yield return new WaitForSeconds(1.6f);
		AudioSystem.PlayByKey("ccb_ui_MysteryBoxOpen");
		yield return new WaitForSeconds(0.85f);
		// The prize is drawn from the pool, which the server load may still be filling.
		while(mysteryBoxesPool.Count == 0){ yield return null; }
		OpenBoxAction(chest);
		ToggleChestColliders(true);
	}
	
	IEnumerator RandomizeAnimationOffsets(){
		// Waits one frame before touching the animations.
		yield return true;
		foreach(UITexture uit in mysteryBoxes){
			if(uit != null && uit.animation["mysterybox_idle"] != null){
				uit.animation.wrapMode = WrapMode.Loop;
				uit.animation.Play("mysterybox_idle");
				// A random normalized start keeps the three boxes out of step.
				uit.animation["mysterybox_idle"].normalizedTime = UnityEngine.Random.Range(0f,1f);	
			}
		}
	}
	
	/// <summary>
	/// Resets all three slots, shows the requested number of boxes and makes the next opening free.
	/// </summary>
	public void refreshBoxes(int number){
		//resetting all relevant variables.
		numberOfBoxes = number;
		for(int i=0; i<3; i++){
			
			mysteryBoxes[i].alpha = 1f;
			mysteryBoxes[i].SetDirty();
			mysteryBoxes[i].transform.localScale = Vector3.one;
			mysteryBoxes[i].gameObject.SetActive(false);
			priceLabels[i].gameObject.SetActive(false);
			selectedEffects[i].gameObject.SetActive(false);
			mysteryBoxes[i].collider.enabled = true;

			containTexs[i].gameObject.SetActive(false);
		}
		for(int i=0; i < numberOfBoxes; i++){
			// With one box the index jumps to 1, so only the middle slot shows: i goes 0, then 1,
			// then stops at 2. With two boxes, slots 0 and 1 show.
			if(numberOfBoxes == 1){ i++; }
			mysteryBoxes[i].gameObject.SetActive(true);
			selectedEffects[i].gameObject.SetActive(true);
		}
		
		chestPicked = true;
		// freeChest lets the first tap open without payment; chestsBought counts openings against
		// numberOfBoxes.
		freeChest = true;
		chestsBought = 0;
		// A single box hides both exit buttons; the screen then closes in OpenBoxAction after that
		// box is opened.
		if(number == 1){ 
			exitButton.SetActive(false);
            this.exitButtonHoliday.SetActive(false);
        }
		else{ 
			exitButton.SetActive(true); 
            this.exitButtonHoliday.SetActive(true);
        }

        // An open shop screen is hidden and remembered so CloseMysteryBoxScreen can return to it.
        GameObject shopScreen = NGUIManager.SceneBank["Screen - Shop"];
        if (shopScreen != null && shopScreen.activeInHierarchy)
        {
            shopScreen.SetActive(false);
            this.reopenShop = true;
        }
	}
	
	/// <summary>
	/// Without a free opening, stores unlockChest as the main menu's popupSuccessCall and stops;
	/// with one, consumes it and picks the reward.
	/// </summary>
	public void pickedBox(GameObject chest){
		if(!freeChest){
			MenuManager.mainMenuManager.popupSuccessCall = delegate() {
				unlockChest(chest);
			};
			return;
		}else{
			freeChest = false;
		}
		AudioSystem.PlayByKey(string.Empty);
		chestPicked = true;
		// Counts every opening, free or paid.
		chestsBought++;
		pickReward(chest);
	}

    // Load json from server fall back to cached version if necessary.
    private IEnumerator LoadContainersFromServer()
    {
        string uri = "http://api.game-backend.example/mysterybox";
        using (WWW request = new WWW(uri))
        {
            yield return request;

            // A successful response replaces the saved copy in PlayerPrefs; on an error the last
            // saved copy is used.
            if (string.IsNullOrEmpty(request.error))
            {
                this.cachedJsonFile = request.text;
                PlayerPrefs.SetString("mysterybox", this.cachedJsonFile);
            }
            else
            {
                this.cachedJsonFile = PlayerPrefs.GetString("mysterybox");
            }
        }
                
        // With neither a response nor a saved copy, the bundled apicache/mysterybox resource is
        // used.
        if (this.cachedJsonFile == null || this.cachedJsonFile == string.Empty)
        {
            TextAsset textAsset = (TextAsset)Resources.Load("apicache/mysterybox");
            this.cachedJsonFile = textAsset.text;

            print("debug zerd file on disk = "+ this.cachedJsonFile);
        }

        SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(this.cachedJsonFile);

        SimpleJSON.JSONArray containers = root["data"].AsArray;
        
        // Each data entry becomes one container in file order, which is the order
        // GetRewardFromPool sums weights in.
        foreach (SimpleJSON.JSONNode container in containers)
        {
            this.mysteryBoxesPool.Add(new MysteryBoxContainer()
            {
                description = container["description"].Value,
                randompool = container["special_pool"].Value,
                contains_type = container["contains_type"].Value,
                contains_qty = container["contains_qty"].AsInt,
                rarity_weight = container["rarity_weight"].AsInt
            });
        }
    }

	/// <summary>
	/// Tap handler: a free opening starts at once; otherwise a price popup's confirm takes
	/// Economy.mysteryBoxPrice netrinos and starts the opening only if that removal succeeds.
	/// </summary>
	public void MysteryBoxSelected(GameObject sender){

        if (freeChest == true)
        {
            // Runs on Logic.mainLogic because a Unity coroutine stops when its own object is
            // deactivated, and the box and screen are switched off during the opening.
            Logic.mainLogic.StartCoroutine(OpenChestDelay(sender));
        }
        else
        {
            NGUIManager.instance.popup(string.Format(LocalizationManager.GetFromKey("NEXT_MBOX_POPUP_DESC"), Economy.mysteryBoxPrice), LocalizationManager.GetFromKey("NEXT_MBOX_POPUP_HEADER"), StoreView.mainStore.itemIcons[0], delegate { 
				if(Statistics.globalStats.RemoveNetrinos(Economy.mysteryBoxPrice, true)){
					Logic.mainLogic.StartCoroutine(OpenChestDelay(sender));
				}
			}, false, Economy.mysteryBoxPrice.ToString(), null, false, true, 4, 1, -1, 1, false, false, -1f, false, true);
		}
	}
	
	void OpenBoxAction(GameObject sender){
		sender.collider.enabled = false;
		
		for(int i = 0; i < mysteryBoxes.Length; i++){
			// Price labels appear under every box still shown except the one just opened, since
			// later openings cost netrinos.
			priceLabels[i].gameObject.SetActive(mysteryBoxes[i].gameObject.activeInHierarchy);
			if(sender.transform == mysteryBoxes[i].transform){
				priceLabels[i].gameObject.SetActive(false);
			}
		}

		// unlockChest sets freeChest and pickedBox clears it again, so this opening is granted
		// here and the next one needs payment.
		unlockChest(sender);
		descLabel.text = string.Format(LocalizationManager.GetFromKey("NEXT_MBOX_DESC"), Economy.mysteryBoxPrice);
        sender.SetActive(false);
        // The screen closes once openings reach the number of boxes shown.
        if (chestsBought >= numberOfBoxes)
            CloseMysteryBoxScreen();
	}
	
	/// <summary>
	/// Draws by cumulative weight over the containers of the current pool, in list order.
	/// </summary>
	MysteryBoxContainer GetRewardFromPool()
    {
		// Range(0, 100) gives 0 to 99; with weights 60 and 40, a roll of 0 to 59 gives the first
		// and 60 to 99 the second.
		int randomValue = UnityEngine.Random.Range(0, 100);
		int cumulativeWeight = 0;
		
		foreach(MysteryBoxContainer container in mysteryBoxesPool){		
			if(mysteryPool != container.randompool){ continue; }
			cumulativeWeight += container.rarity_weight;			
            // If the matching weights add up to less than 100, rolls at or above that sum fall
            // through to the first entry of the whole list.
            if (randomValue < cumulativeWeight){ return container; }			
		}
		
        //return disaster Zerd box in the case of something going wrong
        return mysteryBoxesPool[0]; 
	}

	/// <summary>
	/// Grows the box by speed on each axis every frame until time seconds have passed, so the final
	/// size depends on frame rate; after half a second it runs the completion callback and closes
	/// the screen once all boxes are opened.
	/// </summary>
	IEnumerator mysteryBoxScale(GameObject sender, float time, float speed){
		float t = 0f;
		while(t < time){
			sender.transform.localScale += Vector3.one * speed;
			t += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
        if (onAnimationCompleteCallback != null) { 
            onAnimationCompleteCallback(); 
        }
        // Cleared after the call so a later run does not repeat it.
        onAnimationCompleteCallback = null;

        if (chestsBought >= numberOfBoxes)
            CloseMysteryBoxScreen();
	}
	
    /// <summary>
    /// Sets shownScreen to this screen before closeScreen; if refreshBoxes hid the shop, the store
    /// page and menu state are restored.
    /// </summary>
    public void CloseMysteryBoxScreen()
    {
        NGUIManager.instance.shownScreen = this.gameObject;
        this.gameObject.SetActive(false);
        if (this.reopenShop)
        {
            this.reopenShop = false;
            NGUIManager.instance.closeScreen();
            // The shop is restored through both page and menu state.
            NGUIManager.returnToPage((int)MenuManager.States.Store, "Screen - Shop");
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Store, "Screen - Shop");
        } else {            
            NGUIManager.instance.closeScreen();
        }
    }
	
	/// <summary>
	/// Adds speed to alpha each frame, clamped to 0 to 1, e.g. speed -0.05 from 1 reaches 0 after
	/// 20 frames; the object is deactivated when time has elapsed.
	/// </summary>
	IEnumerator mysteryBoxTransparency(GameObject sender, float time, float speed){
		float t = 0f;
		UITexture uiRenderer = sender.GetComponent<UITexture>();
		float alpha = uiRenderer.alpha;
		while(t < time){
			alpha += speed;
			uiRenderer.alpha = Mathf.Clamp01(alpha);
			uiRenderer.SetDirty();
			t += Time.deltaTime;
			yield return null;
		}
		sender.SetActive(false);
	}
	#endregion
	
	private void OnDisable(){
		// updateMapAfter is a static request flag: the map is rebuilt once when this screen is
		// disabled, and the flag is reset.
		if(updateMapAfter){
			updateMapAfter = false;
			NGUImap.instance.popuplateMap();
		}
	}
	#region Additions
	
    /// <summary>
    /// Switches input on the boxes and both exit buttons together, skipping any that are missing;
    /// OpenChestDelay turns input off for the whole opening.
    /// </summary>
    public void ToggleChestColliders(bool state) {
        if (mysteryBoxes != null) {
            foreach(UITexture t in mysteryBoxes){
				if(t != null && t.collider != null){
            		t.collider.enabled = state;
				}
			}
        }
        if (exitButton != null && exitButton.collider != null){ 
			exitButton.collider.enabled = state; 
		}
        if (exitButtonHoliday != null && exitButtonHoliday.collider != null) {
            exitButtonHoliday.collider.enabled = state;
        }
    }

    #endregion

    #region Private Members

    private enum PrizeType
    {
        Coins,
        Netrinoe
    }

    private System.Action onAnimationCompleteCallback;
    /// <summary>
    /// Openings since the last refreshBoxes.
    /// </summary>
    private int chestsBought;
    public static bool updateMapAfter = false;

    public GameObject background;
    public GameObject backgroundHoliday;

    public static int mysteryBox_pay_qty;
    public UILabel headlineLabel;
    public UILabel headlineLabelHoliday;
    public UILabel descLabel;
    public GameObject exitButton;
    public GameObject exitButtonHoliday;
    /// <summary>
    /// Set by refreshBoxes when it hides the shop, and cleared when closing restores it.
    /// </summary>
    private bool reopenShop = false;
    private string cachedJsonFile = string.Empty;
    private int gemsForAdditionalChest = 5;
    private int numberOfBoxes = 3;
    /// <summary>
    /// Fixed at three slots, filled in Awake; numberOfBoxes says how many are shown.
    /// </summary>
    private UITexture[] mysteryBoxes = new UITexture[3];
    private UILabel[] priceLabels = new UILabel[3];
    private UITexture[] containTexs = new UITexture[3];
    private GameObject[] selectedEffects = new GameObject[3];
    /// <summary>
    /// Filled by LoadContainersFromServer and empty until that load ends.
    /// </summary>
    private List<MysteryBoxContainer> mysteryBoxesPool = new List<MysteryBoxContainer>();
	public MysteryBoxesScreen(){}
    #endregion

}
