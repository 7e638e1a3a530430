/*
 * Connects the game to Facebook and to the game server. Start initializes the SDK, and once init
 * or login completes, authFromAPI posts the access token, parses the JSON reply, merges server
 * currency once per install and chains getFriendsAndActions, which fills the static socialBoxData,
 * playerProgress and socialOffers that other managers read. A like-for-mystery-box flow moves the
 * PlayerPrefs key mb_on_like from 1 (liked, still to be verified) to 2 (box given), and
 * checkLikes, LikeDelegate and loadMysteryBoxGift each branch on that value. Other methods post
 * scores, gifts, friend requests and purchase receipts to server endpoints, publish custom Graph
 * API actions, and gate ads with a static counter. FacebookIdentifier supplies the user id for
 * most server posts.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using UnityEngine.Advertisements;
using SimpleJSON;

public class SocialManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start; the static entry points such as LikeForMysterybox go through it, so Start must
    /// have run before they are called.
    /// </summary>
    public static SocialManager instance;
    public Texture[] popupPics;
    /// <summary>
    /// Counts arm calls since the last ad; adCheck shows an ad once this reaches 5 and then resets
    /// it to 0.
    /// </summary>
    static int adChances;
    /// <summary>
    /// Set by the first arm call; nothing in this class sets it back to false.
    /// </summary>
    static bool adArmed;
    /// <summary>
    /// True only once the box was given (mb_on_like is 2) or a likes lookup reply contained the
    /// marker text.
    /// </summary>
    public static bool likesMe = false;
    public static string storePackage = string.Empty;

    /// <summary>
    /// When logged out, this only starts login and leaves mb_on_like unset, so the checkLikes call
    /// in AuthCallback does nothing; the like flow starts when this is called again while logged
    /// in.
    /// </summary>
    public static void LikeForMysterybox()
    {
        if (!FB.IsLoggedIn)
        {
            instance.connectToFacebook();
            return;
        }
        // Value 1 means the user asked to like but it is not yet verified; checkLikes acts on it
        // right away.
        PlayerPrefs.SetInt("mb_on_like", 1);
        instance.checkLikes();
    }

    /// <summary>
    /// Runs on SDK init, after a successful login and whenever the game becomes visible again, so a
    /// user who left to like the page is checked on return. State 2 is tested before the login
    /// check, so likesMe is restored even offline.
    /// </summary>
    public void checkLikes()
    {
        if (PlayerPrefs.HasKey("mb_on_like") && PlayerPrefs.GetInt("mb_on_like") == 2) //succesfully gave box
        {
            likesMe = true;
            return;
        }
        if (!FB.IsLoggedIn)
        {
            return;
        }
        if (PlayerPrefs.HasKey("mb_on_like") && PlayerPrefs.GetInt("mb_on_like") == 1) //has liked me, shall check
        {
            // The reply is handled by LikeDelegate.
            FB.API("me/likes/YOUR_PAGE_ID", HttpMethod.GET, LikeDelegate);
        }
    }

    /// <summary>
    /// With state still 1, a confirmed like claims the box from the server; otherwise it opens the
    /// page in the Facebook app so the user can like it, and the recheck on return picks it up.
    /// </summary>
    void LikeDelegate(FBResult result)
    {
        Debug.Log(result.Text);
        // Only the presence of this substring in the raw response text counts; the reply is not
        // parsed as JSON.
        likesMe = result.Text.Contains("BOOM");
        if (PlayerPrefs.HasKey("mb_on_like") && PlayerPrefs.GetInt("mb_on_like") == 1) //has liked me, open box
        {
            if (likesMe)
                StartCoroutine(loadMysteryBoxGift());
            else
                Application.OpenURL("fb://profile/YOUR_PAGE_ID");
        }

    }

    /// <summary>
    /// Posts the device and user ids to the claim endpoint, with the CDN version number in the
    /// path. Any reply text other than exactly NO is treated as a grant and opens the mystery box
    /// screen.
    /// </summary>
    public IEnumerator loadMysteryBoxGift()
    {
        WWWForm form = new WWWForm();
        form.AddField("device", SystemInfo.deviceUniqueIdentifier);
        form.AddField("user", FacebookIdentifier());
        WWW request = new WWW("https://server.example/claimbox/" + CDNManager.versionNumber, form);
        yield return request;
        if (request.text != "NO")
        {
           NGUIManager.instance.OpenMysteryBoxesScreen(1, 10, "Screen - Shop");
        }
        else
        {
            NGUIManager.instance.popup
                    (
                        LocalizationManager.GetFromKey("LIKEBOX_ALREADY_CLAIMED"),
                        LocalizationManager.GetFromKey("LIKEBOX_ALREADY_CLAIMED_HEAD"),
                        null,
                        null,
                        false,
                        "Ok!",
                        null,
                        false
                    );
        }

        // Set after both branches, so a grant and an already-claimed reply both end the flow, and
        // later checkLikes calls only set likesMe.
        PlayerPrefs.SetInt("mb_on_like", 2); //gave already
    }

    /// <summary>
    /// Stores the two flags, then either shows the no-connection popup and stops, or starts login
    /// asking for friends, publish and likes permissions.
    /// </summary>
    public void connectToFacebook(bool openInboxAfter = false, bool requestLivesParameter = false)
    {
        goToInbox = openInboxAfter;
        requestLives = requestLivesParameter;

        // Checked before login so no loading screen is opened while offline.
        if (!GA.SettingsGA.InternetConnectivity)
        {
            NGUIManager.instance.popup
                (
                    LocalizationManager.GetFromKey("NO_INTERWEB_DESC"),
                    LocalizationManager.GetFromKey("NO_INTERWEB_HEADER"),
                    popupPics[0],
                    delegate() { NGUIManager.instance.closePopupBySize(); },
                    false,
                    LocalizationManager.GetFromKey("BUTTON_NO_INTERWEB"),
                    null,
                    false,
                    true,
                    6
                );
            return;
        }
        FB.Login("user_friends,publish_actions,user_likes", AuthCallback);

        // AuthCallback hides this loading screen when login finishes.
        NGUIManager.instance.toggleLoadingScreen(true, "Connecting...");
    }

    /// <summary>
    /// Runs as the button action of the new-member popup in authFromAPI. Pays the login prize only
    /// when fb_login_rewarded exists and is 0 and a non-empty fbid is stored, then sets the key to
    /// 1, so pressing again pays nothing. If the key was never created, nothing is paid.
    /// </summary>
    private void GiveFirstLoginReward()
    {
        if (PlayerPrefs.HasKey("fb_login_rewarded") && PlayerPrefs.GetInt("fb_login_rewarded") == 0)
        {
            if (PlayerPrefs.HasKey("fbid"))
            {
                if (PlayerPrefs.GetString("fbid") != string.Empty)
                {
                    print("DEBGUG ORIN FACEBOOK LOGGED IN FOR THE FIRST TIME WITH ID: " + PlayerPrefs.GetString("fbid"));
                    Statistics.globalStats.AddCoins(Economy.facebookLoginPrize);
                    PlayerPrefs.SetInt("fb_login_rewarded", 1);
                }
                else
                {
                    print("DEBUG ORIN FACEBOOK NOT LOGGED IN SINCE ID IS EMPTY");
                }
            }
        }
    }

    /// <summary>
    /// Stores the id when logged in, and runs the server auth and reloads the map before the error
    /// is checked, so these run even when login failed.
    /// </summary>
    void AuthCallback(FBResult result)
    {
        NGUIManager.instance.toggleLoadingScreen(false);
        // Saved before authFromAPI runs, so FacebookIdentifier and AuthedRecord already see the
        // new id.
        if (FB.IsLoggedIn)
            PlayerPrefs.SetString("fbid", FB.UserId);
        StartCoroutine(authFromAPI());
        MapManager.globalMapManager.reloadMapNewUser();
        if (!String.IsNullOrEmpty(result.Error))
        {

            NGUIManager.instance.popup
                (
                    LocalizationManager.GetFromKey("NO_INTERWEB_DESC"),
                    LocalizationManager.GetFromKey("NO_INTERWEB_HEADER"),
                    popupPics[0],
                    delegate() { NGUIManager.instance.closePopupBySize(); },
                    false,
                    LocalizationManager.GetFromKey("BUTTON_NO_INTERWEB"),
                    null,
                    false,
                    true,
                    6
                );
        }
        else if (FB.IsLoggedIn)
        {
            // Only after a successful login, so a pending like (state 1) is verified right away.
            checkLikes();
        }
    }

    /// <summary>
    /// Both flags are set by connectToFacebook from its optional arguments.
    /// </summary>
    bool goToInbox;
    bool requestLives;

    /// <summary>
    /// Called from SetInit and AuthCallback. Each early exit calls PreloadManager.markDone so the
    /// preload stage is not left waiting; on the full path, map loading goes to
    /// refreshMapFromServer and getFriendsAndActions calls markDone once it has grouped the
    /// friends.
    /// </summary>
    public IEnumerator authFromAPI()
    {
        // Inside the Game scene no server auth is done.
        if (Application.loadedLevelName == "Game")
        {
            PreloadManager.markDone();
            yield break;
        }
        if (!FB.IsLoggedIn)
        {
            PreloadManager.markDone();
            yield break;
        }
        PreloadManager.reachedLoadState("Connecting to facebook...");
        WWWForm form = new WWWForm();
        form.AddField("token", FB.AccessToken);
        WWW urlFetch = new WWW("https://server.example/auth", form);
        yield return urlFetch;

        string result = string.Empty;
        if (string.IsNullOrEmpty(urlFetch.error))
        {
            result = urlFetch.text;
            // The raw reply is cached so a later failed request can reuse the last good auth data.
            PlayerPrefs.SetString("auth", result);
        }
        else
        {
            Debug.LogError("WWW error: " + urlFetch.error);
            // After a network error the reply cached by the last success is parsed instead.
            result = PlayerPrefs.GetString("auth");
        }
        urlFetch.Dispose();

        // With nothing cached and a failed request, result is empty and N is null.
        var N = SimpleJSON.JSON.Parse(result);
        NGUImap.togglePath(true);
        if (N == null || N["user"].Value == string.Empty)
        {
            PreloadManager.markDone();
            yield break;
        }
        // Stored in the static playerFBid, which holds the literal uninitialized until this line
        // runs.
        playerFBid = N["user"].Value;

        NGUImap.instance.playerPin.GetComponentInChildren<FBPlayerFace>().forceID(playerFBid);

        // The server marks first-time members as new; the popup's button pays the prize through
        // GiveFirstLoginReward.
        if (N["member"].Value == "new")
        {
            NGUIManager.instance.popup
                (
                    string.Format(LocalizationManager.GetFromKey("FB_SUCCESS_DESC"), Economy.facebookLoginPrize),
                    LocalizationManager.GetFromKey("FB_SUCCESS_HEADER"),
                    popupPics[1],
                    delegate() { GiveFirstLoginReward(); },
                    false,
                    LocalizationManager.GetFromKey("FB_SUCCESS_BUTTON"),
                    null,
                    false,
                    false,
                    10
                );
        }
        if (N["status"].Value == "success")
        { //send to GA service that login was registered
            GA.API.Design.NewEvent("auth");
            GA.SettingsGA.SetCustomUserID(FacebookIdentifier());
        }

        // Server currency is merged only once per install; later starts keep local balances.
        if (!PlayerPrefs.HasKey("fetchedcurrency_from_fb"))
        {
            Statistics.globalStats.AddCoins(N["chipcoins"].AsInt, false);
            Statistics.globalStats.AddNetrinos(N["netrinos"].AsInt);
            PlayerPrefs.SetInt("fetchedcurrency_from_fb", 1);
        }

        Debug.Log("Ordering preload manager to load map;");
        // Map refresh and the friend fetch start only after a non-empty user id was parsed.
        PreloadManager.refreshMapFromServer();
        StartCoroutine(getFriendsAndActions());
    }


    /// <summary>
    /// Holds the literal uninitialized until authFromAPI parses a user id.
    /// </summary>
    public static string playerFBid = "uninitialized";

    /// <summary>
    /// Publishes instance before anything else so the static entry points work, then starts SDK
    /// init.
    /// </summary>
    void Start()
    {
        instance = this;
        GA.SettingsGA.SetCustomUserID(FacebookIdentifier());
        StartCoroutine(bootUpFacebook());
    }

    IEnumerator bootUpFacebook()
    {
        setAlertsUp();
        // SetInit is passed as the init callback and OnHideUnity as the visibility callback.
        FB.Init(SetInit, OnHideUnity);
        yield break;
    }

    void SetInit()
    {
        this.enabled = true; // "enabled" is a property inherited from MonoBehaviour

        if (FB.IsLoggedIn)
        {
            Debug.Log("Im feeling logged in");
        }

        // Logged out, the id from an earlier login is kept for the offline fallback.
        if (FB.IsLoggedIn)
            PlayerPrefs.SetString("fbid", FB.UserId);
        // Runs even when logged out; authFromAPI then only marks preloading done.
        StartCoroutine(authFromAPI());
        checkLikes();
    }

    void OnApplicationPause(bool paused)
    {
        Debug.Log("pausetime");
        if (!paused)
        {
            // Runs on resume only, not on pause.
            IntroPopup.refreshPregame(false);
            // App resume
        }
    }



    /// <summary>
    /// Freezes game time while the game is hidden. On return it rechecks likes before unfreezing,
    /// so a user coming back from the page can get the box.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            checkLikes();
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Shared callback for the action posts below; the result is ignored.
    /// </summary>
    void StoryDelegate(FBResult result)
    {
    }

    /// <summary>
    /// Each push method posts only while logged in, and, where it takes a string, only when that
    /// string is neither null nor empty.
    /// </summary>
    public void pushMysterybox()
    {
        if (FB.IsLoggedIn)
        {
            var d = new Dictionary<string, string>();
            d.Add("mystery_box", "YOUR_MYSTERY_BOX_OBJECT_ID");
            FB.API("me/click-click-boom:found", HttpMethod.POST, StoryDelegate, d);
        }
    }

    public void pushSentLife(string profile)
    {
        if (FB.IsLoggedIn && profile != string.Empty && profile != null)
        {
            var d = new Dictionary<string, string>();
            d.Add("profile", profile);
            FB.API("me/click-click-boom:send_a_life_to", HttpMethod.POST, StoryDelegate, d);
        }
    }

    public void startPushUnlock(string UnlockKey)
    {
        if (FB.IsLoggedIn && UnlockKey != string.Empty && UnlockKey != null)
        {

            var d = new Dictionary<string, string>();
            d.Add("suit", UnlockKey);
            FB.API("me/click-click-boom:unlock", HttpMethod.POST, StoryDelegate, d);

        }
    }

    /// <summary>
    /// With justArm it only counts a chance and arms. Otherwise it shows the pictureZone ad when
    /// the player is not a paying customer, the counter is armed and at least 5 chances have built
    /// up. Example: after five arm calls adChances is 5, so the next check shows the ad and resets
    /// it to 0, and five more arm calls are needed.
    /// </summary>
    public void adCheck(bool justArm = false)
    {
        if (justArm)
        {
            adChances++;
            adArmed = true;
        }
        else
        {
            if (InAppHandler.payingCustomer)
            {
                Debug.Log("NO ADS - paying customer here");
                return;
            }
            if (!adArmed)
                return;
            if (adChances >= 5)
                if (Advertisement.isReady("pictureZone"))
                {
                    Advertisement.Show("pictureZone", new ShowOptions
                    {
                        resultCallback = result =>
                        {
                            adChances = 0;
                        }
                    });
                    // Reset here so the count restarts at once; the result callback resets it
                    // again when the ad ends.
                    adChances = 0;
                }
                else
                {
                    // When no ad is ready the counter is kept, so the next check tries again.
                    Debug.Log("NO ADS - Not ready");
                }
        }
    }

    /// <summary>
    /// Sends the score and current balances to the server and keeps the best score per level
    /// locally under the level's node key (MapNode.nodeKey).
    /// </summary>
    public IEnumerator pushScore(int score, string levelnode)
    {
        // Without an active level nothing is sent and no score is stored.
        if (LevelManager.activeLevel == null)
            yield break;
        string opengraph = LevelManager.activeLevel.opengraph;

        WWWForm form = new WWWForm();
        form.AddField("score", score);
        form.AddField("netrinos", Statistics.globalStats.GetNetrinos());
        form.AddField("chipcoins", Statistics.globalStats.GetCoins());
        form.AddField("levelnode", levelnode);
        form.AddField("userid", FacebookIdentifier());
        // A zero score sends no event but is still posted.
        if (score != 0)
            GA.API.Design.NewEvent("score:" + levelnode + ":" + score);
        // The request starts here and runs while the local save and the action post happen; the
        // coroutine waits on it only at the end.
        WWW urlFetch = new WWW("https://server.example/pushscores", form);

        // The best score is kept under the level's node key; a node without one (a gate) keeps none.
        LevelManager.activeLevel.setScore(score);
        // Flushes PlayerPrefs to disk so the stored score is written at once.
        UnityEngine.PlayerPrefs.Save();

        if (FB.IsLoggedIn)
        {
            if (opengraph != string.Empty && opengraph != null)
            {
                var d = new Dictionary<string, string>();
                d.Add("level", opengraph);
                FB.API("me/click-click-boom:crush", HttpMethod.POST, StoryDelegate, d);
            }
        }

        yield return urlFetch;
        // Errors are only logged; the score is not sent again.
        if (!String.IsNullOrEmpty(urlFetch.error))
        {
            Debug.LogError("WWW error " + urlFetch.error);
        }
    }

    /// <summary>
    /// Rebuilds socialOffers from the socialoffers array of the last social box reply, turning each
    /// entry's friend, text and currency nodes into strings for SocialOffer, then has the mail
    /// manager reload. With no data the list is left empty.
    /// </summary>
    private void updateSocialOffers()
    {
        // A new list on each call, so offers never pile up across fetches.
        socialOffers = new List<SocialOffer>();
        if (socialBoxData != null)
        {
            for (int i = 0; i < socialBoxData["socialoffers"].AsArray.Count; i++)
            {
                socialOffers.Add(new SocialOffer(socialBoxData["socialoffers"][i]["friend"], socialBoxData["socialoffers"][i]["text"], socialBoxData["socialoffers"][i]["currency"]));

            }
        }

        MailManager.mainMailManager.loadSocialInteractions();
    }

    /// <summary>
    /// Posts the token, language and user id, caches the reply under socialbox, parses it into
    /// socialBoxData and groups friends by map progress. On a network error it stops and keeps the
    /// previous socialBoxData.
    /// </summary>
    public IEnumerator getFriendsAndActions()
    {
        PreloadManager.reachedLoadState("Finding friends...");
        WWWForm form = new WWWForm();
        form.AddField("token", FB.AccessToken);
        form.AddField("language", LocalizationManager.currentLanguage);
        form.AddField("userid", FacebookIdentifier());
        WWW urlFetch = new WWW("https://server.example/socialbox", form);
        yield return urlFetch;
        string result = string.Empty;

        if (string.IsNullOrEmpty(urlFetch.error))
        {
            result = urlFetch.text;
            PlayerPrefs.SetString("socialbox", result);
        }
        else yield break;

        socialBoxData = SimpleJSON.JSON.Parse(result);
        if (socialBoxData == null)
        {
            Debug.Log(result);
            Debug.LogError("Server choked");
            yield break;
        }
        // Example: friend a at progress 3 and friends b and c at 5 give {3: [a], 5: [b, c]}.
        playerProgress = new Dictionary<int, List<string>>();
        for (int i = 0; i < socialBoxData["mapfriends"].AsArray.Count; i++)
        {
            string id = socialBoxData["mapfriends"][i]["fb_id"].Value;
            int progress = socialBoxData["mapfriends"][i]["mapprogress"].AsInt;
            if (!playerProgress.ContainsKey(progress))
                playerProgress[progress] = new List<string>();
            playerProgress[progress].Add(id);

        }
        // Marked done once friends are grouped, before offers and actions are handled.
        PreloadManager.markDone();

        if (socialBoxData == null || socialBoxData == "Null" || result == "no friends!")
        {
            Debug.LogWarning("Social box data is empty or doesnt exist");
            yield break;
        }

        updateSocialOffers();


        // Switches to the social box state only when the menu is on the world map and there are
        // pending actions.
        if (MenuManager.mainMenuManager.menuState != (int)MenuManager.States.WorldMap)
            yield break;

        // A missing socialactions node and an empty array both stop before the state change.
        if (socialBoxData["socialactions"] == null)
        {
            Debug.Log("socialactions variable doesnt exist");
            yield break;
        }
        if (socialBoxData["socialactions"].AsArray.Count == 0)
        {
            Debug.LogWarning("socialactions is empty");
            yield break;
        }

        // Opens the social box and loads interactions again; updateSocialOffers already loaded
        // them once above.
        MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.SocialBox);
        MailManager.mainMailManager.loadSocialInteractions();
    }

    public static void setAlertsUp()
    {
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus) setAlertsUp();
    }

    /// <summary>
    /// Filled by getFriendsAndActions and updateSocialOffers; static so other managers can read
    /// them through the class.
    /// </summary>
    public static List<SocialOffer> socialOffers = new List<SocialOffer>();
    public static JSONNode socialBoxData;
    /// <summary>
    /// Maps a map progress value to the friend ids at that progress; null until the first fetch
    /// that parses.
    /// </summary>
    public static Dictionary<int, List<string>> playerProgress;


    /// <summary>
    /// Two overloads, one for a raw string and one for an SDK result; both show the sent popup only
    /// when the text contains request, and both forward the text to the server whatever it
    /// contains.
    /// </summary>
    public void SendLivesToFriends(string response)
    {
        if (response.Contains("request"))
        {
            NGUIManager.instance.popup
                (
                    LocalizationManager.GetFromKey("REQUEST_SENT_BODY"),
                    LocalizationManager.GetFromKey("REQUEST_SENT_HEADER"),
                    popupPics[2],
                    delegate() { NGUIManager.instance.closePopupBySize(); },
                    false,
                    "Ok!"
                );
        }
        StartCoroutine(RequestSendLivesToFriends(response));
    }

    public void SendLivesToFriends(FBResult response)
    {
        if (response.Text.Contains("request"))
        {
            NGUIManager.instance.popup
                (
                    LocalizationManager.GetFromKey("REQUEST_SENT_BODY"),
                    LocalizationManager.GetFromKey("REQUEST_SENT_HEADER"),
                    popupPics[2],
                    delegate() { NGUIManager.instance.closePopupBySize(); },
                    false,
                    "Ok!"
                );
        }
        StartCoroutine(RequestSendLivesToFriends(response.Text));
    }
    /// <summary>
    /// Sends the raw dialog response as fbpost to the lives gift endpoint and logs the reply.
    /// </summary>
    public IEnumerator RequestSendLivesToFriends(string response)
    {
        WWWForm form = new WWWForm();
        form.AddField("fbpost", response);
        form.AddField("userid", FacebookIdentifier());
        WWW urlFetch = new WWW("https://server.example/playergift_lives", form);
        yield return urlFetch;
        Debug.Log(urlFetch.text);
    }

    /// <summary>
    /// Like the lives gift, but goes to the key endpoint with no popup and no logging.
    /// </summary>
    public void SendKeysToFriends(string response)
    {
        StartCoroutine(RequestSendKeysToFriends(response));
    }
    public IEnumerator RequestSendKeysToFriends(string response)
    {
        WWWForm form = new WWWForm();
        form.AddField("fbpost", response);
        form.AddField("userid", FacebookIdentifier());
        WWW urlFetch = new WWW("https://server.example/playergift_key", form);
        yield return urlFetch;
    }

    /// <summary>
    /// Prefers the live id, then the fbid stored at the last login, then the device id, so a player
    /// who never logged in is posted under the device id.
    /// </summary>
    public static string FacebookIdentifier()
    {
        string id = FB.UserId != string.Empty ? FB.UserId : PlayerPrefs.GetString("fbid");
        if (id == string.Empty)
            id = SystemInfo.deviceUniqueIdentifier;
        return id;
    }

    /// <summary>
    /// True while logged in, or when a non-empty fbid remains from an earlier login, so it stays
    /// true offline.
    /// </summary>
    public static bool AuthedRecord()
    {
        return (FB.IsLoggedIn || (PlayerPrefs.HasKey("fbid") && PlayerPrefs.GetString("fbid") != string.Empty));
    }

    /// <summary>
    /// Same popup rule as SendLivesToFriends; the response goes to the lives request endpoint.
    /// </summary>
    public void PickFriendsForLifeAid(FBResult response)
    {
        if (response.Text.Contains("request"))
        {
            NGUIManager.instance.popup
                (
                    LocalizationManager.GetFromKey("REQUEST_SENT_BODY"),
                    LocalizationManager.GetFromKey("REQUEST_SENT_HEADER"),
                    popupPics[2],
                    delegate() { NGUIManager.instance.closePopupBySize(); },
                    false,
                    "Ok!"
                );
        }
        StartCoroutine(RequestPickFriendsForLifeAid(response));
    }
    public IEnumerator RequestPickFriendsForLifeAid(FBResult response)
    {
        WWWForm form = new WWWForm();
        form.AddField("fbpost", response.Text);
        form.AddField("userid", FacebookIdentifier());
        WWW urlFetch = new WWW("https://server.example/playerrequest_lives", form);
        yield return urlFetch;
    }

    /// <summary>
    /// Same popup rule; the response goes to the key request endpoint, and both the response and
    /// the reply are logged.
    /// </summary>
    public void PickFriendsForUnlockLevel(FBResult response)
    {
        if (response.Text.Contains("request"))
        {
            NGUIManager.instance.popup
                (
                    LocalizationManager.GetFromKey("REQUEST_SENT_BODY"),
                    LocalizationManager.GetFromKey("REQUEST_SENT_HEADER"),
                    popupPics[2],
                    delegate() { NGUIManager.instance.closePopupBySize(); },
                    false,
                    "Ok!"
                );
        }
        StartCoroutine(RequestPickFriendsForUnlockLevel(response));
    }
    public IEnumerator RequestPickFriendsForUnlockLevel(FBResult response)
    {
        Debug.Log(response.Text);
        WWWForm form = new WWWForm();
        form.AddField("fbpost", response.Text);
        form.AddField("userid", FacebookIdentifier());
        WWW urlFetch = new WWW("https://server.example/playerrequest_key", form);
        yield return urlFetch;
        Debug.Log(urlFetch.text);
    }

    public void ServerValidatePurchase(string priceLabel, string reciept)
    {
        StartCoroutine(RequestServerValidatePurchase(priceLabel, reciept));
    }

    /// <summary>
    /// Posts the receipt, the price label as income, and the user id; the reply is not read.
    /// </summary>
    public IEnumerator RequestServerValidatePurchase(string priceLabel, string reciept)
    {
        WWWForm form = new WWWForm();
        form.AddField("reciept", reciept);
        form.AddField("income", priceLabel);
        form.AddField("userid", FacebookIdentifier());
        WWW urlFetch = new WWW("https://server.example/tracksale", form);
        yield return urlFetch;
    }

    public void pushSocialActivity()
    {
        if (FB.IsLoggedIn)
        {
            var d = new Dictionary<string, string>();
            d["title"] = "Hello";
            // The action path is built from the app id at run time; the result is only logged.
            FB.API("/me/" + FB.AppId + ":crush", HttpMethod.POST, delegate(FBResult r) { Debug.Log("Result: " + r.Text); }, d);
        }
    }
}

/// <summary>
/// Data for one inbox offer; highlighted starts false and inboxEntry starts null.
/// </summary>
public class SocialOffer
{
    public string friend_id;
    public string message;
    public string currency;
    public bool highlighted;
    public GameObject inboxEntry;

    public SocialOffer(string id, string message, string currency)
    {
        friend_id = id;
        this.message = message;
        this.currency = currency;
        this.inboxEntry = null;
    }
}

public class InboxEntry : MonoBehaviour
{
    public Mail entryMail;

    void Start()
    {

    }

    /// <summary>
    /// A click tints this entry's UITexture green.
    /// </summary>
    void OnMouseDown()
    {
        Debug.Log("BUTTO");
        GetComponent<UITexture>().color = Color.green;

    }

    void Update()
    {

    }

}
