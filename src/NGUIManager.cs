/*
 * Keeps one registry of UI panels, built from this object's children and keyed by object name, and
 * uses it to decide which screen, popup, speech bubble, loading screen, game HUD and header bar
 * are visible. Start builds the registry only once a preloader exists. Each later scene load
 * switches the HUD and header bar. loadScreen activates a panel, plays its tweens, refreshes
 * localizable text and records it in shownScreen. A static return target, a menu state number
 * paired with a screen name, is saved when screens or popups open and read when they close to hand
 * control back to the menu state manager. Most methods index SceneBank directly, so Start must
 * have run and the named children must exist.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NGUIManager : MonoBehaviour
{
    /// <summary>
    /// When true, registered children stay active after Start instead of being hidden, so every
    /// panel is visible at once.
    /// </summary>
    public bool debugView = false;

    /// <summary>
    /// Assigned in Start before any other check, so it is set even when the preloader is missing
    /// and the registry is never built.
    /// </summary>
    public static NGUIManager instance;
    /// <summary>
    /// Static map from child object name to object. It stays null until Start passes the preloader
    /// check, which is why Update, OnLevelWasLoaded and several toggles test it first.
    /// </summary>
    public static Dictionary<string, GameObject> SceneBank;

    /// <summary>
    /// Panel most recently opened through loadScreen. closeScreen switches on its name and
    /// clearScreen hides and clears it.
    /// </summary>
    public GameObject shownScreen;
    public GameObject MapUIPanel;

    /// <summary>
    /// Menu state to return to, paired with returnPageString. It is written by returnToPage, popup
    /// and OpenMysteryBoxesScreen, and read by closeScreen and closePopupBySize.
    /// </summary>
    private static int returnPage;
    static string returnPageString;

    /// <summary>
    /// Set to true whenever speechBubble shows the bubble.
    /// </summary>
    public bool displayingBubble;
    /// <summary>
    /// First UIButton found under the speech bubble. Update looks it up once and then reuses it.
    /// </summary>
    UIButton tutorialOKButton;
    
    /// <summary>
    /// Indexed by popup's backgroundIndex. An index out of range or a null entry leaves the
    /// previous texture in place.
    /// </summary>
    public Texture[] popupBackgrounds;
    /// <summary>
    /// Indexed by popup's buttonIndex for the OK button texture.
    /// </summary>
    public Texture[] popupButtons;
    /// <summary>
    /// Each of the next three arrays is indexed by a popup argument; out-of-range or null entries
    /// hide the related icon or leave it unchanged.
    /// </summary>
    public Texture[] popupIcons;
    public Texture[] popupLabelIcons;
    public Texture[] popupCurrencyIcons;

    public bool falseBool = false;

    void Start()
    {
        instance = this;
        
        // Without a preloader this returns before DontDestroyOnLoad, so the object is not kept
        // across scenes and SceneBank stays null.
        if (PreloadManager.preloader == null)
        {
            return;
        }
        
        DontDestroyOnLoad(gameObject);
        SceneBank = new Dictionary<string, GameObject>();
        
        // set all children active
        foreach (Transform child in transform)
            child.gameObject.SetActive(true);
        
        // register child objects by name in dictionary
        foreach (Transform child in transform)
        {
            // Objects with these names are never put in the registry and are left active.
            if(child.name != "HUD_Camera" && child.name != "ScoreFlash" && child.name != "Reward_Coin" &&
                child.name != "ParticleSystemManager" && child.name != "Tutorial Animations") 
            {
                // Dictionary.Add throws on a duplicate key, so two registered children with the
                // same name stop Start here.
                SceneBank.Add(child.name, child.gameObject);
                // Every child was activated just above, so each registered child has been active
                // at least once before it is hidden here.
                if (debugView == false)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        
        // If statistics are missing, the registry exists but the map instance, header bar and map
        // screen are not set up.
        if (Statistics.globalStats == null)
        {
            Debug.Log("Stuff missing");
            return;
        }
        NGUImap.instance = GetComponentInChildren<NGUImap>();
        toggleHeaderBar (true);        
        
        // Only in the Preload_Logic scene is the map panel activated directly here.
        if (Application.loadedLevelName == "Preload_Logic")
        {
            SceneBank["Screen - Map"].SetActive(true);
        } 
    }
    /// <summary>
    /// Showing the loading screen plays the connect sound and writes loadingIndicator into the
    /// first UILabel under it. Hiding it leaves the label text as it was.
    /// </summary>
    public void toggleLoadingScreen(bool toggle, string loadingIndicator = "")
    {
        if (SceneBank == null)
        {
            return;
        }
        if (SceneBank["Loading screen"] == null)
        {
            return;
        }
        SceneBank["Loading screen"].SetActive(toggle);
        if (toggle == true)
            AudioSystem.PlayByKey("ccb_ui_Connect");
        if (toggle == true)
            SceneBank["Loading screen"].GetComponentInChildren<UILabel>().text = loadingIndicator;
        
    }
    /// <summary>
    /// Runs after every scene load on this persistent object. The Game scene shows the HUD and
    /// hides the header bar, and every other scene does the reverse.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (PreloadManager.preloader == null)
        {
            return;
        }
        if (SceneBank == null)
        {
            return;
        }
        
        if(Application.loadedLevelName == "Game")
        {
            toggleGameHUD(true);
            toggleHeaderBar(false);
        }
        else 
        {
            toggleGameHUD(false);
            toggleHeaderBar(true);
        }
        
        if (Application.loadedLevelName == "WorldMap")
        {
            // Only records the map as the return target. No state change happens here.
            returnToPage((int)MenuManager.States.WorldMap, "Screen - Map");
            SceneBank["SpeechBubble"].SetActive(false);
            SceneBank["MiniMessage"].SetActive(false);
            SocialManager.instance.adCheck(false);
        }
        
    }
    
    /// <summary>
    /// Stores the target without navigating. closeScreen's default case and closePopupBySize later
    /// pass these values to ChangeState.
    /// </summary>
    public static void returnToPage(int page, string sceneName = "")
    {
        returnPage = page;
        returnPageString = sceneName;
    }
    
    // PUBLIC FUNCTIONS
    
    public void toggleHeaderBar(bool toggle, bool interactable = true)
    {
        if (SceneBank == null)
        {
            return;
        }
        // A missing CurrencyPane entry makes this a no-op instead of throwing.
        if (!SceneBank.ContainsKey("CurrencyPane"))
        {
            return;
        }
        SceneBank["CurrencyPane"].GetComponent<CurrencyPaneView>().TogglePane(toggle, interactable);
    }
    
    /// <summary>
    /// Turning the HUD on also clears the current screen and hides the map. Turning it off only
    /// hides the HUD.
    /// </summary>
    public void toggleGameHUD(bool toggle)
    {
        if (SceneBank == null)
        {
            return;
        }
        if (toggle)
        {
            // clearScreen returns early when the map is the shown screen, so the map is
            // deactivated separately on the next line and shownScreen may still refer to it
            // afterwards.
            clearScreen(false);
            SceneBank["Screen - Map"].SetActive(false);
        }
        SceneBank["Game HUD"].SetActive(toggle);
    }
    
    /// <summary>
    /// Plays every UITweener on the panel's root object forward. A panel with no tweeners is left
    /// unchanged, and an unknown key throws.
    /// </summary>
    public void openScreen (string screen)
    {
        GameObject go = SceneBank[screen];
        foreach (UITweener tween in go.GetComponents<UITweener>())
        {
            tween.PlayForward();
        }
    }
    /// <summary>
    /// Plays the shown panel's tweens in reverse, then picks the next menu state from the panel's
    /// name. Cases that return early skip the closing clearScreen, and every other case clears the
    /// panel after the state change.
    /// </summary>
    public void closeScreen ()
    {
        if (shownScreen == null)
            return;
        GameObject go = SceneBank[shownScreen.transform.name];
        bool tweened = false;
        foreach (UITweener tween in go.GetComponents<UITweener>())
        {
            tweened = true;
            tween.PlayReverse();
        }
        
        switch (shownScreen.transform.name)
        {
            // Returns before the final clearScreen, so shownScreen keeps pointing at this panel.
            case "Screen - Character unlocked":            
                MenuManager.mainMenuManager.ChangeState(returnPage, returnPageString);                
                return;
            // Unpauses and returns to the Game state. DisablePauseMenu deactivates the panel after
            // 0.5 seconds so the reversed tweens can finish, and loadScreen stops that coroutine
            // if the pause screen is reopened first.
            case "Screen - Pause":
                GameStateManager.Unpause();
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Game, string.Empty);
                shownScreen.GetComponent<TweenAlpha>().PlayReverse();
                shownScreen.GetComponent<TweenScale>().PlayReverse();
                StartCoroutine("DisablePauseMenu");  
                break;
            case "Screen - AboutToLoose":
                GameStateManager.Unpause();
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Game, string.Empty);
                break;
            case "Screen - Shop":
                // A non-null revertFromStore takes priority over the stored return page, and the
                // screen is cleared before the state change.
                if (MenuManager.revertFromStore != null)
                {
                    clearScreen();
                    MenuManager.mainMenuManager.ChangeState(MenuManager.revertFromStoreState, MenuManager.revertFromStore);
                    return;
                }
                MenuManager.mainMenuManager.ChangeState(returnPage, returnPageString);
                break;
            case "Screen - Character Info":
                // Uses the character info screen's own return target only when both parts are set
                // (page not -1 and name not null). Otherwise it falls back to the shared return
                // page.
                if (CharacterInfoScreen.returnPage != -1 && CharacterInfoScreen.returnPageString != null) 
                {
                    clearScreen();
                    MenuManager.mainMenuManager.ChangeState(CharacterInfoScreen.returnPage, CharacterInfoScreen.returnPageString);
                    return;
                }
                MenuManager.mainMenuManager.ChangeState(returnPage, returnPageString);
                // After returning, the map's interface panel is hidden if it exists.
                if( (NGUImap.instance != null ) && (NGUImap.instance.InterfacePanel != null ) )
                {
                    NGUImap.instance.InterfacePanel.SetActive(false);
                }                
                break;
            // Inbox, Friendgate and Pick Powerweapons always return to the world map, whatever the
            // stored return page.
            case "Screen - Inbox":                
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WorldMap, "Screen - Map");
                break;            
            case "Screen - Friendgate":
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WorldMap, "Screen - Map");
                break;         
            case "Screen - Pick Powerweapons":
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WorldMap, "Screen - Map");
                break;
            default:
                MenuManager.mainMenuManager.ChangeState(returnPage, returnPageString);
                break;
        }
        // Hides shownScreen after ChangeState for every case that did not return early.
        clearScreen();
    }    
    
    /// <summary>
    /// Toggles the crypto HUD, its background, the glass panels and the glass layer in that order.
    /// It stops at the first missing piece, so later pieces keep their state.
    /// </summary>
    public void toggleCryptomode(bool toggle)
    {
        if (HudCommander.instance.cryptoHUDGameObject == null)
        {
            return;
        }
        HudCommander.instance.cryptoHUDGameObject.SetActive(toggle);
        
        if (HudCommander.instance.cryptoHUDBackgroundGameObject == null)
        {
            return;
        }
        HudCommander.instance.cryptoHUDBackgroundGameObject.SetActive(toggle);
        
        
        if (CryptoCubeOverlay._instance == null)
        {
            return;
        }
        CryptoCubeOverlay._instance.ToggleGlassPanels(toggle);
        
        
        // Indexing the registry throws if this key was never registered.
        GameObject cryptoGlassLayer = NGUIManager.SceneBank["Crypto Glass Layer"];
        if (cryptoGlassLayer == null)
        {
            return;
        }
        cryptoGlassLayer.SetActive(toggle);
    }
    
    public void screenMenu ()
    {
        // The current screen is cleared before switching to the main menu state.
        clearScreen ();
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Main, "Screen - Menu");
    }
    
    public void loadCoreMenu()
    {
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.TalbeniaCore, "Screen - Core");
    }
    
    public void CloseGunInfoMenu()
    {
        // Switches to the core state first, then hides the character info panel directly rather
        // than through closeScreen.
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.TalbeniaCore, "Screen - Core");
        NGUIManager.SceneBank["Screen - Character Info"].SetActive(false);
    }
    
    public void screenShop()
    {
        // Ignored until the preload scene reports ready.
        if (PreloadScene.isReady == false)
        {
            return;
        }
        clearScreen();
        // The store tab is set before the state change, and it is always set to Gear.
        StoreView.currentTab = (int)StoreView.TabSelected.Gear;
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Store, "Screen - Shop");
    }
    
    public void socialShareScore()
    {
        
    }
    
    public void screenInbox()
    {
        if (PreloadScene.isReady == false)
        {
            return;
        }
        // Clears the current screen even when the connect popup is shown instead of the inbox.
        clearScreen(true);
        if (!SocialManager.AuthedRecord())
        {
            // Passing true asks the connect flow to open the inbox after login.
            instance.screenSocialbutton(true);
        }
        else
        {
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Inbox, "Screen - Inbox");
        }
    }
    
    public void requestLivesFromFriends()
    {
        // When logged out, this only starts the connect flow. The invite screen opens only when
        // already logged in.
        if (FB.IsLoggedIn == false)
        {
            SocialManager.instance.connectToFacebook(false, true);
        }
        else
        {
            MassInviteScreen.purpose = MassInviteScreen.invitePurpose.requestLives;
            // closeScreen runs first with the old return target, then returnToPage overwrites it
            // so the mass invite screen can later go back to the out-of-lives screen.
            closeScreen();
            returnToPage((int)MenuManager.States.OutOfLives, "Screen - Out of lives");
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.MassInvite, "Screen - Mass Invite");
        }
    }
    
    public void shareLivesWithFriends()
    {
        if (FB.IsLoggedIn == false)
        {
            SocialManager.instance.connectToFacebook(false, false);
        }
        else
        {
            MassInviteScreen.purpose = MassInviteScreen.invitePurpose.sendLives;
            closeScreen();
            // Same order as requestLivesFromFriends, except the return target is the inbox.
            returnToPage((int)MenuManager.States.Inbox, "Screen - Inbox");
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.MassInvite, "Screen - Mass Invite");
        }
    }
    
    public void OpenEveryplay()
    {
        Everyplay.Show();
    }
    
    public void OpenEveryplayShare()
    {
        Everyplay.ShowSharingModal();
    }
    
    public void requestUnlockLevel()
    {
        if (FB.IsLoggedIn == false)
        {
            SocialManager.instance.connectToFacebook(false, false);
        }
        else
        {
            MassInviteScreen.purpose = MassInviteScreen.invitePurpose.requestGateHelp;
            // Logs a design event that includes the current gate's ID, so NGUImap.currentGate must
            // be set when this runs.
            GA.API.Design.NewEvent("friendgate:"+NGUImap.currentGate.gateID+":requesthelp");
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.MassInvite, "Screen - Mass Invite");
        }
    }
        
    public void buyLives()
    {
        // Adds five lives, clears the screen and then changes menu state.
        Statistics.globalStats.AddLife(5);
        clearScreen(true);
        MenuManager.mainMenuManager.ChangeState(7, "Screen - Map");
    }
    
    public void screenSettings()
    {
        if (PreloadScene.isReady == false)
        {
            return;
        }
        clearScreen(true);
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Preferences, "Screen - Settings");
    }
    
    public void retryLevel()
    {
        // The current screen is cleared before the map manager retries the level.
        clearScreen();
        MapManager.retryLevel();
    }
    
    public void screenSocialbuttonParameterless()
    {
        if (PreloadScene.isReady == false)
        {
            return;
        }
        // Unlike screenSocialbutton, this callback only starts the connect flow and does not close
        // the popup.
        Action onClick = () => 
        {
            SocialManager.instance.connectToFacebook(false, false);
        };
        
        string facebook = LocalizationManager.GetFromKey("TOOLBAR_BUTTON_FB");
        // Arguments, in order: no texture, no cancel callback and no highlight; cancel button
        // shown; the connect background and button; no label or button currency icon; big popup
        // with the social body label; no timer; left-aligned OK text; return page captured.
        popup( 
            LocalizationManager.GetFromKey("CONNECT_TO_FB_DESC"), 
            LocalizationManager.GetFromKey("CONNECT_TO_FB_HEADER"), 
            null, 
            onClick, 
            false, 
            facebook,
            null,
            false, 
            true, 
            (int)BackgroundType.ConnectToFacebook,
            (int)ButtonType.ConnectToFacebook,
            -1,
            (int)ButtonCurrencyIconType.NoIcon,
            true,
            true,
            -1f,
            true,
            true
        );
    }
    
    public void screenSocialbutton(bool openInboxAfter = false)
    {
        if (PreloadScene.isReady == false)
        {
            return;
        }
        // The callback starts the connect flow with openInboxAfter and then calls
        // closePopupBySize(false), which closes the small popup and goes back to the stored return
        // page.
        Action onClick = () => 
        {
            SocialManager.instance.connectToFacebook(openInboxAfter, false);
            instance.closePopupBySize(false);
        };
        
        string facebook = LocalizationManager.GetFromKey("TOOLBAR_BUTTON_FB");
        popup( 
            LocalizationManager.GetFromKey("CONNECT_TO_FB_DESC"), 
            LocalizationManager.GetFromKey("CONNECT_TO_FB_HEADER"), 
            null, 
            onClick, 
            false, 
            facebook,
            null,
            false, 
            true, 
            (int)BackgroundType.ConnectToFacebook,
            (int)ButtonType.ConnectToFacebook,
            -1,
            (int)ButtonCurrencyIconType.NoIcon,
            true,
            true,
            -1f,
            true,
            true
            );
    }
    
    /// <summary>
    /// Fills a reused popup object and shows it. It records the return page, switches to the Popup
    /// state, hides the loading screen, plays a sound and shows the header bar. It then chooses the
    /// small or big popup, wires the buttons and applies textures and label settings from the index
    /// arguments. Every visual setting that is skipped for an invalid index keeps whatever the
    /// previous popup left on the same object.
    /// </summary>
    public void popup( 
        string body, 
        string header,
        Texture resource = null, 
        Action callback = null, 
        bool negative = false, 
        string okButtonText = "Ok!",
        Action cancelCallback = null,
        bool enableHighlight = false, 
        bool enableCancelButton = true, 
        int backgroundIndex = 0,
        int buttonIndex = 0,
        int currencyIndex = -1,
        int buttonCurrencyIndex = -1, 
        bool isBigPopup = false,
        bool useFBBody = false,
        float upgradeTime = -1f,
        bool allignButtonLeft = false,
        bool alterReturnPage = true
        )
    {
        if (alterReturnPage)
        {
            // The return page is captured only when no popup is already open and some screen is
            // shown. For example, opening popup A over the map in WorldMap stores WorldMap and
            // "Screen - Map". Popup B opened from A then leaves that target alone, because the
            // state is already Popup.
            if( (MenuManager.mainMenuManager.menuState != (int)MenuManager.States.Popup) && (shownScreen != null ) )
            {
                returnPage = MenuManager.mainMenuManager.menuState;
                returnPageString = shownScreen.name;
            }
        }
        
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Popup, string.Empty);
        toggleLoadingScreen(false, string.Empty);
        // Cancels any pending delayed call to DisablePopup, so a hide scheduled for an earlier
        // popup cannot close this one.
        CancelInvoke("DisablePopup");
        if (negative)
        {
            AudioSystem.PlayByKey("ccb_ui_ActionNotAllowed");
        }
        else 
        {
            AudioSystem.PlayByKey("ccb_ui_WindowOpen");
        }
        toggleHeaderBar(true);
        GameObject go;
        UILabel bodyLabel;
        if(isBigPopup == true)
        {      
            go = SceneBank["PopupBig"];
            // The big popup has two body labels, and only the chosen one is kept active.
            if(useFBBody == true)
            {
                bodyLabel = go.transform.FindChild("BodyFB").GetComponent<UILabel>();
                bodyLabel.gameObject.SetActive(true);
                go.transform.FindChild("Body").gameObject.SetActive(false);
            }
            else
            {       
                bodyLabel = go.transform.FindChild("Body").GetComponent<UILabel>();
                bodyLabel.gameObject.SetActive(true);
                go.transform.FindChild("BodyFB").gameObject.SetActive(false);                
            }
        }
        else
        {
            go = SceneBank["Popup"];
            bodyLabel = go.transform.FindChild("Body").GetComponent<UILabel>();
        }
        // The transition starts before the contents are filled in below.
        MenuTransition.Open(go);
        UILabel resourceLabel = go.transform.FindChild("Resource Body").GetComponent<UILabel>();
        UITexture resourceTexture = go.transform.FindChild("Icon").GetComponent<UITexture>();
        UIButton okButton = go.transform.FindChild("OK Button").GetComponent<UIButton>();
        UIButton cancelButton = null;
        Transform cancelButtonTransform = go.transform.FindChild("Cancel Button");
        if(cancelButtonTransform == null)
        {
            // Popups without a Cancel Button fall back to a child named Exit Button.
            cancelButtonTransform = go.transform.FindChild("Exit Button");
        }
        if (cancelButtonTransform != null)
        {
            cancelButton = cancelButtonTransform.GetComponent<UIButton>();
            if(isBigPopup == true)
            {
                // By default cancel closes the popup that matches the size shown and returns to
                // the stored page.
                cancelButton.simpleClick = () =>
                {
                    instance.closePopupBySize(true);
                };
            }
            else
            {
                cancelButton.simpleClick = () =>
                {
                    instance.closePopupBySize(false);
                };
            }
            // A caller's cancelCallback replaces the default handler instead of adding to it, so
            // that callback must close the popup itself.
            cancelButton.simpleClick = cancelCallback != null ? cancelCallback : cancelButton.simpleClick;
        }
        // A null callback clears the handler left by the previous popup, leaving OK with no click
        // action.
        okButton.simpleClick = callback != null ? callback : null;
        UILabel okButtonLabel = okButton.transform.FindChild("UILabel").GetComponent<UILabel>();
        okButtonLabel.text = okButtonText;
        okButtonLabel.color = new Color32(2,59,59,255);
        
        // The body text goes into both labels because the resource argument decides which label is
        // shown.
        bodyLabel.text = body;
        resourceLabel.text = body;
        go.SetActive(true);
        // Body label, resource label and icon are all hidden first. Then a null resource
        // re-enables only the plain body, and a texture enables the resource label and icon.
        bodyLabel.gameObject.SetActive(false);
        resourceLabel.gameObject.SetActive(false);
        resourceTexture.gameObject.SetActive(false);

        if (resource == null)
        {
            bodyLabel.gameObject.SetActive(true);
        }
        else
        {
            resourceLabel.gameObject.SetActive(true);
            resourceTexture.gameObject.SetActive(true);
            resourceTexture.mainTexture = resource;
        }
        Transform selectedTransform = go.transform.FindChild("selected_effect");
        if (selectedTransform != null)
        {
            selectedTransform.gameObject.SetActive(enableHighlight);
        }
        if (cancelButton != null)
        {
            cancelButton.gameObject.SetActive(enableCancelButton);
        }
        Transform headerTransform = go.transform.FindChild("Header");
        UILabel headerLabel = null;
        if (headerTransform != null)
        {
            headerLabel = headerTransform.GetComponent<UILabel>();
            if (headerLabel != null)
            {
                headerLabel.text = header;
            }
        }
        
        UITexture backgroundTexture = go.transform.FindChild("BG - Box").GetComponent<UITexture>();
        // Background and header color change only for a valid index with a non-null texture.
        // Otherwise the previous popup's values remain.
        if( (backgroundTexture != null) && (backgroundIndex >= 0) && (backgroundIndex < popupBackgrounds.Length) )
        {
            if (popupBackgrounds[backgroundIndex] != null) 
            {
                backgroundTexture.mainTexture = popupBackgrounds[backgroundIndex];
                // Small popups are reset to height 556 on every call; background 11 then lowers it
                // to 512. The big popup's height is never changed.
                if(isBigPopup == false)
                {
                    backgroundTexture.height = 556;
                }
                // These background indices get a white header. Every other valid index except 11
                // gets the same color the OK label starts with.
                if ((backgroundIndex == 5) || (backgroundIndex == 7) || (backgroundIndex == 8) || (backgroundIndex == 10) )
                {
                    if (headerLabel != null)
                    {
                        headerLabel.color = new Color32(255,255,255,255);
                    }
                }
                else if (backgroundIndex == 11) 
                {
                    if (headerLabel != null)
                    {
                        headerLabel.color = new Color32(255,255,255,255);
                    }
                    if(isBigPopup == false)
                    {
                        backgroundTexture.height = 512;
                    }
                }
                else if (headerLabel != null)
                {
                    headerLabel.color = new Color32(2,59,59,255);
                }
            }
        }
        if( okButton != null)
        {
            UITexture okButtonTexture = okButton.transform.FindChild("OK Button Texture").GetComponent<UITexture>(); 
            if( (okButtonTexture != null) && (buttonIndex >= 0) && (buttonIndex < popupButtons.Length) )
            {
                if (popupButtons[buttonIndex] != null) 
                {
                    okButtonTexture.mainTexture = popupButtons[buttonIndex];
                    if (buttonIndex == (int)ButtonType.ConnectToFacebook)
                    {
                        okButtonLabel.color = new Color32(255,255,255,255); // facebook
                    }
                }
            }
            UITexture okButtonCurrencyIcon = okButton.transform.FindChild("ButtonCurrencyIcon").GetComponent<UITexture>();
            // A valid button currency icon narrows the OK label to 140 to make room and, for
            // coins, changes its color. Otherwise the icon is hidden, the label is recentered and
            // widened to 200.
            if( (okButtonCurrencyIcon != null) && (buttonCurrencyIndex >= 0 ) && (buttonCurrencyIndex < popupCurrencyIcons.Length) && (popupCurrencyIcons[buttonCurrencyIndex] != null) )
            {
                okButtonCurrencyIcon.mainTexture = popupCurrencyIcons[buttonCurrencyIndex];
                okButtonCurrencyIcon.gameObject.SetActive(true);
                
                okButtonLabel.width = 140;
                if(buttonCurrencyIndex == (int)ButtonCurrencyIconType.Coin)
                {
                    okButtonLabel.color = new Color32(77,37,0,255); // coins
                }
            }
            else
            {
                okButtonCurrencyIcon.gameObject.SetActive(false);
                okButtonLabel.transform.localPosition = Vector3.zero;
                okButtonLabel.width = 200;
            }
        }
        // Alignment is applied after the currency branch, so the localPosition set here overrides
        // the one set there.
        if(allignButtonLeft == true)
        {
            okButtonLabel.alignment = NGUIText.Alignment.Left;
            okButtonLabel.transform.localPosition = new Vector3(27,0,0); 
        }
        else
        {
            okButtonLabel.alignment = NGUIText.Alignment.Center;
            okButtonLabel.transform.localPosition = Vector3.zero;
        }
        
        UITexture currencyLabelIcon = go.transform.FindChild("CurrencyIcon").GetComponent<UITexture>();
        // A valid label currency index shows that icon next to the body. Otherwise the icon is
        // hidden.
        if ((currencyLabelIcon != null) && (currencyIndex >= 0) && (currencyIndex < popupLabelIcons.Length) && (popupLabelIcons[currencyIndex] != null)) 
        {
            currencyLabelIcon.mainTexture = popupLabelIcons[currencyIndex];
            currencyLabelIcon.gameObject.SetActive(true);
        }
        else
        {
            currencyLabelIcon.gameObject.SetActive(false);
        }
        
        Transform upgradeTimerTransform = go.transform.FindChild("UpgradeTimerLabel");
        if(upgradeTimerTransform != null)
        {
            UILabel upgradeTimerLabel = upgradeTimerTransform.GetComponent<UILabel>();
            // Any upgradeTime above -1 shows the timer, rounded up first: 12.2 becomes 13 before
            // formatting. The default -1 hides it.
            if (             
                (upgradeTime > -1) )
            {
                if (upgradeTimerLabel != null) 
                {
                    upgradeTimerLabel.text = CoreCountdownButton.GetStringForTimer(Mathf.CeilToInt(upgradeTime));
                    upgradeTimerLabel.gameObject.SetActive(true);
                }
            }
            else
            {
                if (upgradeTimerLabel != null) 
                {
                    upgradeTimerLabel.gameObject.SetActive(false);
                }
            }
        }
    }

    public void speechBubble(string body, EventDelegate callback = null, string button = "Ok!")
    {
        // Cancels a pending hide, so closing a bubble and reopening one within 0.5 seconds does
        // not hide the new bubble.
        CancelInvoke("DisableSpeechBubble");
        GameObject go = SceneBank["SpeechBubble"];
    
        go.GetComponent<TweenAlpha>().PlayForward();
        go.GetComponent<TweenScale>().PlayForward();
        UILabel bodyLabel = go.transform.FindChild("Yeller/BG - Box/Body").GetComponent<UILabel>();
        displayingBubble = true;
        UIButton okButton = go.transform.FindChild("Button").GetComponent<UIButton>();
        UILabel okButtonLabel = okButton.transform.FindChild("UILabel").GetComponent<UILabel>();
        okButtonLabel.text = button;
        // A new handler list replaces the old one on every call, so callbacks from earlier bubbles
        // do not pile up. closeSpeechBubble always runs before the caller's callback.
        List<EventDelegate> clickHandlers = new List<EventDelegate>();
        clickHandlers.Add(new EventDelegate(this, "closeSpeechBubble"));
        okButton.onClick = clickHandlers;
        if (callback != null)
        {
            okButton.onClick.Add(callback);
        }
        bodyLabel.text = body;

        go.SetActive(true);
    }

    // ONLY HANDLES ANDROID BACK BUTTON
    void backButton()
    {
        // Checked in priority order: big popup, popup, about-to-lose screen, team selection,
        // paused game, running game, then everything else. The first match handles the key and
        // returns.
        if (SceneBank["PopupBig"].activeInHierarchy)
        {
            closePopupBig();
            return;
        }
        if (SceneBank["Popup"].activeInHierarchy)
        {
            closePopup();
            return;
        }
        if (SceneBank["Popup"].activeInHierarchy)
        {
            closePopup();
            return;
        }
        if (SceneBank["Screen - AboutToLoose"].activeInHierarchy)
        {
            AboutToLooseView.instance.QuitButtonCallback();
            return;
        }
        if (SceneBank["Screen - Team Selection"].activeInHierarchy)
        {
            TeamSelectSetup.Instance.CloseView();
            return;
        }
        // While paused, closeScreen reaches the Pause case, which unpauses the game. During play,
        // the pause screen is opened instead.
        if (GameStateManager.IsPaused)
        {
            closeScreen();
            return;
        }
        if (GameStateManager.IsPlaying)
        {
            loadScreen("Screen - Pause");
            return;
        }
        
        // With no overlay or game to handle the key, the current screen is closed and every panel
        // except the map and currency pane is reset.
        closeScreen();
        LoadWorldMap();
    }
    
    void Update()
    {
        if (PreloadManager.preloader == null)
        {
            return;
        }	
        if (SceneBank == null)
        {
            return;
        }
        // Unity reports the Android back key as escape, so this routes it to backButton.
        if (Input.GetKeyDown("escape"))
        {
            backButton();
        }
        GameObject speechBubbleObject = SceneBank["SpeechBubble"];
        if (speechBubbleObject.activeInHierarchy)
        {
            if (tutorialOKButton == null)
            {
                tutorialOKButton = speechBubbleObject.GetComponentInChildren<UIButton>();
            }
            if (speechBubbleObject.GetComponentInChildren<UI2DSpriteAnimation>() != null)
            {
                // The bubble's OK button stays hidden until the bubble animation has played more
                // than 10 frames.
                tutorialOKButton.gameObject.SetActive(speechBubbleObject.GetComponentInChildren<UI2DSpriteAnimation>().framesplayed > 10);
            }
        }
    }
    
    public void closeSpeechBubble()
    {
        GameObject go = SceneBank["SpeechBubble"];
        // Ignored while the animation has played fewer than 10 frames. At exactly 10 frames the
        // close is allowed, even though Update still hides the button.
        if (go.GetComponentInChildren<UI2DSpriteAnimation>() != null && go.GetComponentInChildren<UI2DSpriteAnimation>().framesplayed < 10)
        {
            return;
        }
        AudioSystem.PlayByKey("ccb_ui_GenericButtonPress");
        go.GetComponent<TweenAlpha>().PlayReverse();
        go.GetComponent<TweenScale>().PlayReverse();
        
        // The 0.5 second delay lets the reversed alpha and scale tweens finish before the object
        // is deactivated.
        Invoke("DisableSpeechBubble", 0.5f);
    }
    
    void DisableSpeechBubble()
    {
        SceneBank["SpeechBubble"].SetActive(false);
    }
       
    
    /// <summary>
    /// Closes the small or big popup, then returns to the page stored when the popup opened.
    /// </summary>
    public void closePopupBySize(bool isBigPopup = false)
    {
        GameObject go;
        if(isBigPopup == true)
        {
            go = SceneBank["PopupBig"];
        }
        else
        {
            go = SceneBank["Popup"];
        }
        AudioSystem.PlayByKey("ccb_ui_WindowClose");
        MenuTransition.Close(go);       
        MenuManager.mainMenuManager.ChangeState(returnPage, returnPageString);
    }
    
    /// <summary>
    /// Unlike closePopupBySize, this does not change the menu state.
    /// </summary>
    public void closePopupBig()
    {
        GameObject go = SceneBank["PopupBig"];
        AudioSystem.PlayByKey("ccb_ui_WindowClose");
        MenuTransition.Close(go);       
    }
    
    public void closePopup()
    {
        MenuManager.mainMenuManager.currentPopup = MenuManager.Popup.None;
        
        GameObject go = SceneBank["Popup"];
        // The header bar stays shown after closing, except in the Game scene.
        toggleHeaderBar (Application.loadedLevelName != "Game");
        AudioSystem.PlayByKey("ccb_ui_WindowClose");

        // When the map or nothing was shown behind the popup, the map screen is loaded again.
        if (instance.shownScreen == SceneBank["Screen - Map"] || instance.shownScreen == null)
        {
            loadScreen ("Screen - Map");
        }
        MenuTransition.Close(go);
    }
    
    /// <summary>
    /// Coroutine that deactivates go after delay seconds.
    /// </summary>
    IEnumerator DisableGameObject(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        go.SetActive(false);
    }
    
    void DisablePopup()
    {
        SceneBank["Popup"].SetActive(false);
    }

    /// <summary>
    /// Reports whether a screen other than the map is shown. The map and a null shownScreen both
    /// count as no screen, as does a missing instance or registry.
    /// </summary>
    public static bool showingScreen()
    {
        if (instance == null || SceneBank == null)
        {
            return false;
        }
        if (instance.shownScreen == SceneBank["Screen - Map"])
        {
            return false;
        }
        return instance.shownScreen != null;
    }

    public void NGUILoadScreen(string sceneKey)
    {
        loadScreen(sceneKey);
    }

    /// <summary>
    /// Returns false for an unregistered key. Panels without a UITweener on their root clear the
    /// current screen first, while tweened panels open over it.
    /// </summary>
    public bool loadScreen(string sceneKey)
    {
        if (!SceneBank.ContainsKey(sceneKey))
        {
            return false;
        }

        if (SceneBank[sceneKey].GetComponent<UITweener>() == null)
        {
            clearScreen(false);
        }
        SceneBank[sceneKey].SetActive(true);
        openScreen(sceneKey);
        // Localizable components refresh their strings every time the panel is shown, not only on
        // first show.
        foreach(Component component in SceneBank[sceneKey].GetComponents(typeof(MonoBehaviour)))
        {
            ILocalizable localizable = component as ILocalizable;
            if (localizable != null)
            {
                localizable.SetStrings();
            }
        }
        // The map path is hidden for every screen. The map case below turns it back on.
        NGUImap.togglePath(false);

        switch (sceneKey)
        {
            // The map stays active beneath the fail screen, while the glass layer and map UI panel
            // are hidden.
            case "Screen - Level fail":
                SceneBank["Screen - Map"].SetActive(true);
                SceneBank["Crypto Glass Layer"].SetActive(false);
                MapUIPanel.SetActive(false);
                break;
            case "Screen - Level success":
                SceneBank["Screen - Map"].SetActive(true);
                SuccessLevelScreenView successView = SceneBank["Screen - Level success"].GetComponent<SuccessLevelScreenView>();
                // Starts the star animation with the final score and the active level's one-, two-
                // and three-star thresholds, so both must be set.
                successView.StartCoroutine(successView.AnimateStars(Logic.mainLogic.score, LevelManager.activeLevel.completionScoreGoal, LevelManager.activeLevel.completionScoreTwoStar, LevelManager.activeLevel.completionScoreThreeStar));
                break;
            case "Screen - Map":
            	NGUImap.togglePath(true);
            	SceneBank["Game HUD"].SetActive(false);
            	MapUIPanel.SetActive(true);
                // When already logged in, the connect tab is destroyed immediately and the grid is
                // repositioned so the remaining tabs close the gap.
                if(FB.IsLoggedIn)
                {
                    Transform connectTab = MapUIPanel.transform.FindChild("UIGrid/6 connect");
                    if(connectTab != null)
                    {
                        if(connectTab.gameObject != null)
                        {
                            NGUITools.DestroyImmediate(connectTab.gameObject);
                        }
                    }                    
                    MapUIPanel.GetComponentInChildren<UIGrid>().Reposition();
                }
                break;
            case "Screen - Pause":
                // Stops a DisablePauseMenu left by an earlier close, so a quick reopen is not
                // hidden half a second later.
                StopCoroutine("DisablePauseMenu");
                SceneBank[sceneKey].GetComponent<TweenAlpha>().PlayForward();
                SceneBank[sceneKey].GetComponent<TweenScale>().PlayForward();
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Pause, string.Empty);
                GameStateManager.Pause();
                break;
            case "Screen - AboutToLoose":
                MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.Pause, string.Empty);
                GameStateManager.Pause();
                break;
            case "Screen - Mass Invite":
                SceneBank[sceneKey].GetComponent<MassInviteScreen>().LoadFriends();
                break;   
            case "Screen - Pick Powerweapons":
                PickWeapons.instance.OnEnable();
                MapUIPanel.SetActive(false);
                break;
            default:
                MapUIPanel.SetActive(false);
                break;
        }
        // shownScreen is updated only after the per-screen setup, for every valid key.
        shownScreen = SceneBank[sceneKey];
        return true;
    }
    /// <summary>
    /// When the map is the shown screen it stays active and tracked. Any other shown screen is
    /// deactivated and shownScreen is cleared.
    /// </summary>
    public void clearScreen(bool maintainMap = false)
    {
        if (shownScreen == null)
        {
            return;
        }
        maintainMap = true;

        if (instance.shownScreen == SceneBank["Screen - Map"] && maintainMap)
        {
            return;
        }
        shownScreen.SetActive(false);
        shownScreen = null;
    }

    public void pauseMenuClosed()
    {     
        closeScreen();
    }
    
    /// <summary>
    /// Started by name from closeScreen, so that StopCoroutine with the same name in loadScreen can
    /// cancel it.
    /// </summary>
    IEnumerator DisablePauseMenu()
    {
        yield return new WaitForSeconds(0.5f);
        SceneBank["Screen - Pause"].SetActive(false);
    }
    
    public void pauseMenuMap()
    {
        // Score is zeroed before gameOver(false) runs, then the pause panel is hidden directly.
        Logic.mainLogic.score = 0;
        Logic.mainLogic.gameOver(false);
        SceneBank["Screen - Pause"].SetActive(false);
    }
    
    /// <summary>
    /// The return target is set after the state change and refresh. It defaults to the world map.
    /// </summary>
    public void OpenMysteryBoxesScreen(int number, int returnIntParameter = (int)MenuManager.States.WorldMap, string returnStringParameter = "Screen - Map", bool isHolidayMenu = false)
    {
        MysteryBoxesScreen.isHoliday = isHolidayMenu;
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.MysteryBox, "Screen - MysteryBoxes");
        MysteryBoxesScreen.mysteryBoxManager.refreshBoxes(number);
        returnPageString = returnStringParameter;
        returnPage = returnIntParameter;
    }

    public void LoadWorldMap()
    {
        // Deactivates every registered panel except the map and currency pane. shownScreen is not
        // cleared here.
        foreach(GameObject go in SceneBank.Values)
        {
            if (go.name == "Screen - Map")
            {
                continue;
            }
            else if(go.name == "CurrencyPane")
            {
                continue;
            }
            
            go.SetActive(false);
        }
        PowerWeapCharacter.cancelTokenspent();
        //Destroy architect
        TutorialAnimationManager.instance.DespawnArchitect();

        SceneBank["CurrencyPane"].SetActive(true);
        // The currency pane is reactivated before switching to the world map state.
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.WorldMap, "Screen - Map");
    }

    public void CloseCoreUpgrades()
    {
        // Returns to the core state, then hides the upgrades panel directly rather than through
        // clearScreen.
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.TalbeniaCore, "Screen - Core");
        NGUIManager.SceneBank["Screen - Core Upgrades"].SetActive(false);
    }
}
