/*
 * Shows a Facebook friend picker that sends lives, requests lives or requests gate help, as chosen
 * by the static purpose. LoadFriends fetches invitable friends, and friendsLoaded parses them into
 * friendsEntryList. It then posts their names to a game backend in detectFriends and fetches the
 * user's friends with an installed flag. fillFriendArea then draws a shuffled first batch into tab
 * 1 and the installed friends into tab 2. Update adds tab-1 rows while scrolling, searches show or
 * hide rows, and SendRequests sends an app request and records the ids per purpose in spentFriends
 * so they are grayed and not drawn again. The button handlers do nothing while the load spinner is
 * shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using SimpleJSON;
using UnityEngine;
using System;

public class MassInviteScreen : MonoBehaviour, ILocalizable {

    /// <summary>
    /// Entries keyed by Facebook id. A key is added once and kept, so later responses for the same
    /// id can only set its installed flag. Each entry's checkMark and checkMarkPlayfriends also
    /// mark that its row already exists in tab 1 or tab 2.
    /// </summary>
    private Dictionary<string, FriendInviteEntry> friendsEntryList = new Dictionary<string, FriendInviteEntry>();
    /// <summary>
    /// Static, so the selection is shared by every instance and outlives a closed screen;
    /// SendRequests trims it and removes spent ids from it before sending.
    /// </summary>
    public static List<string> selectedList = new List<string>();
    public UILabel headerLabel;
    public UILabel bodyLabel;
    public UILabel button1UILabel;
    public UILabel button2UILabel;
    public UILabel tab1UILabel;
    public UILabel tab2UILabel;
    public GameObject tab1;
    public GameObject tab2;
    public UIGrid tab1Grid;
    public UIGrid tab2Grid;
    public GameObject friendPrefab;
    public GameObject loadSpinner;
    public UIInput searchField;

    /// <summary>
    /// Static and read at each use, so the purpose set before the screen opens decides the labels,
    /// the spent list and the request sent.
    /// </summary>
    public static invitePurpose purpose;
    private UIScrollView tab1Scroller;
    
    private UIScrollView tab2Scroller;
    public enum invitePurpose 
    {
        sendLives,
        requestLives,
        requestGateHelp
    }
    /// <summary>
    /// Shuffled copy of the entries made by fillFriendArea and read by loadNextBulk; null until
    /// fillFriendArea runs.
    /// </summary>
    List<FriendInviteEntry> list;
    /// <summary>
    /// Scroll offset beyond which Update draws another batch; each batch raises it by 700.
    /// </summary>
    float loadThreshold = 600f;
    /// <summary>
    /// Number of leading entries of list a batch covers; starts at 50 and grows by 20 per batch.
    /// </summary>
    int bufferCount = 50;

	/// <summary>
	/// Ids already sent a request, kept per purpose, so a friend asked for lives can still be sent
	/// lives.
	/// </summary>
	Dictionary<invitePurpose, List<string>> spentFriends = new Dictionary<invitePurpose, List<string>>();

    /// <summary>
    /// Records only the direction of the last ToggleAll, not the current selections.
    /// </summary>
    bool allSelected = false;

	void ILocalizable.SetStrings () {
        switch (purpose) 
        {
            case invitePurpose.requestLives:
                headerLabel.text = LocalizationManager.GetFromKey("REQUEST_LIVES_FACEBOOK_HEADER");
                bodyLabel.text = LocalizationManager.GetFromKey("REQUEST_LIVES_FACEBOOK_BODY");
                break;
            case invitePurpose.sendLives:
                headerLabel.text = LocalizationManager.GetFromKey("SHARE_LIVES_FACEBOOK_HEADER");
                bodyLabel.text = LocalizationManager.GetFromKey("SHARE_LIVES_FACEBOOK_BODY");
                break;
            case invitePurpose.requestGateHelp:
                headerLabel.text = LocalizationManager.GetFromKey("REQUEST_HELP_FACEBOOK_HEADER");
                bodyLabel.text = LocalizationManager.GetFromKey("REQUEST_HELP_FACEBOOK_BODY");
                break;
        }
        
        button1UILabel.text = LocalizationManager.GetFromKey("MASS_INVITE_BUTTON_1_LABEL");
        button2UILabel.text = LocalizationManager.GetFromKey("MASS_INVITE_BUTTON_2_LABEL");
        tab1UILabel.text = LocalizationManager.GetFromKey("MASS_INVITE_TAB_1_LABEL");
        tab2UILabel.text = LocalizationManager.GetFromKey("MASS_INVITE_TAB_2_LABEL");	
	}
    
    public void LoadFriends () {
        // Fetches only when there are no entries and the user is logged in, so reopening the
        // screen reuses the loaded entries.
        if (friendsEntryList.Count == 0 && FB.IsLoggedIn) 
        {
			FB.API("v2.0/me/invitable_friends", Facebook.HttpMethod.GET,friendsLoaded);
        }
    }

    private void AuthCallback(FBResult result) {
		// Only a granted login repeats the request, and only once: a second failure does not
		// reopen the login.
		if (string.IsNullOrEmpty(result.Error))
			FB.API("v2.0/me/invitable_friends", Facebook.HttpMethod.GET, delegate(FBResult retry) { if (string.IsNullOrEmpty(retry.Error)) friendsLoaded(retry); });
    }
    
    void Update()
    {
        // The grid's parent moves up as the list scrolls, so its local y serves as the scrolled
        // distance.
        float scrollOffset = tab1Grid.transform.parent.localPosition.y;
        if (scrollOffset > loadThreshold)
        {
            loadNextBulk();
        }
    }

    public void clearSearches () {
        foreach (FriendInviteEntry fAccount in friendsEntryList.Values) 
        {
            // checkMark sits at check/check_mark under the row, so its grandparent is the row
            // itself, shown again here.
            if(fAccount.checkMark != null)
                fAccount.checkMark.transform.parent.parent.gameObject.SetActive(true);
            if (fAccount.checkMarkPlayfriends != null)
                fAccount.checkMarkPlayfriends.transform.parent.parent.gameObject.SetActive(true);

			// Rows of friends already sent a request for the current purpose are grayed; all
			// others are restored.
			if (spentFriends.ContainsKey(purpose)) 
			{
				if (spentFriends[purpose].Contains(fAccount.fbID)) 
				{
					fAccount.grayOut();
				} 
				else 
				{
					fAccount.recover();
				}
			}
			else 
			{
				fAccount.recover();
			}
        }
        tab1Grid.Reposition();
        tab2Grid.Reposition();
    }
    
    public void searchForFriends () 
    {
        // Both lists jump back to the top before their rows are shown or hidden.
        tab1Scroller.SetDragAmount(0f, 0f, false);
        if (tab2Scroller != null)
        {
            tab2Scroller.SetDragAmount(0f, 0f, false);
        }
        // An empty search restores every row instead of matching.
        if (searchField.label.text == string.Empty) {
            clearSearches();
            return;
        }
        
        foreach (FriendInviteEntry fAccount in friendsEntryList.Values) 
        {
            // Case-sensitive substring match. A match with no tab-1 row yet, beyond the rows
            // loaded so far, gets one drawn, while tab-2 rows are only shown or hidden.
            bool _found = fAccount.name.Contains(searchField.label.text);
            if (_found) 
            {
                drawFriendObject(fAccount, tab1Grid);
            }
            if(fAccount.checkMark != null)
                fAccount.checkMark.transform.parent.parent.gameObject.SetActive(_found);
            if (fAccount.checkMarkPlayfriends != null)
                fAccount.checkMarkPlayfriends.transform.parent.parent.gameObject.SetActive(_found);
        }
        tab1Grid.Reposition();
        tab2Grid.Reposition();
        tab1Scroller.ResetPosition();
    }
    
    private void loadNextBulk () {
        // Threshold and count grow before the cap check, so once past the cap the threshold keeps
        // rising and no rows are added. Example: from 50, the 12th batch reaches 290 and the 13th
        // gives 310 and returns, so scrolling draws at most the first 290 shuffled entries.
        loadThreshold += 700f;
        bufferCount += 20;
        int _i = 0;
        if (bufferCount > 300) 
        {
            return;
        }
        // _i counts every entry, including spent ones that drawFriendObject skips, and rows drawn
        // earlier are skipped there too. Example: the first batch has bufferCount 70, so entries
        // 20 to 69 are added after the 20 from fillFriendArea.
        foreach (FriendInviteEntry fAccount in list)
        {
            if (_i < bufferCount) 
            {
                drawFriendObject(fAccount, tab1Grid);
            }
            ++_i;
        }
        tab1Grid.Reposition();
    }

    private void shuffleList () {
        foreach (Transform objFriend in tab1Grid.transform) 
        {
            // Random names combined with alphabetic sorting put the existing rows in a new order
            // on each opening.
            objFriend.name = "friend" + UnityEngine.Random.Range(1, 10000);
        }
        tab1Grid.sorting = UIGrid.Sorting.Alphabetic;
        tab1Grid.Reposition();
    }
    
    void OnEnable()
    {
        tab1Scroller = tab1.GetComponentInChildren<UIScrollView>();
        TouchScreenKeyboard.hideInput = true;
		// The spinner blocks the buttons until the first load ends; if entries already exist it is
		// hidden at once.
		loadSpinner.SetActive(friendsEntryList.Count == 0);
        MenuTransition.Open(gameObject);
        // Rows hidden by an earlier search are shown again and gray-out is reapplied before the
        // rows are reordered.
        clearSearches();
        shuffleList();
    }

	private void friendsLoaded (FBResult result) {
		if (string.IsNullOrEmpty (result.Error)) 
        {
			// processFriendslist has no yield except yield break, so StartCoroutine runs it to the
			// end before returning, and the entries exist when detectFriends reads them.
			StartCoroutine(processFriendslist(result));
			StartCoroutine(detectFriends());
		} 
        else 
        {
			// Any error on the friends call asks for the user_friends permission, and AuthCallback
			// then repeats the same request once if the login succeeds.
			FB.Login("user_friends", AuthCallback);
		} 
    }
    
    private IEnumerator detectFriends () 
    {
        // Each name gets a leading colon. Example: names A and B give ":A:B".
        string _friendSet = string.Empty;
        foreach(FriendInviteEntry fAccount in friendsEntryList.Values)
		{
            _friendSet += ":" + fAccount.name;
        }
        WWWForm _form = new WWWForm();
        _form.AddField("userid", SocialManager.FacebookIdentifier());
        _form.AddField("friends", _friendSet);
		
        WWW urlFetch = new WWW("https://api.game-backend.example/detectfriends",_form);
        yield return urlFetch;
        // The backend's array under "result" is merged with the same rules as the Facebook data.
        JSONNode friendNode = APIManager.loadFromCachefile(urlFetch, "playingfriends", false);
		processFriendsJSON (friendNode["result"]);
		// This call starts only after the backend answer is merged, so its installed flags are
		// applied last.
		FB.API("v2.1/me/friends?fields=id,name,installed", Facebook.HttpMethod.GET, friendsGamingLoaded);
    }
    
    private void friendsGamingLoaded (FBResult result) {
		// As in friendsLoaded, processFriendslist finishes before fillFriendArea starts, so the
		// rows see the updated installed flags.
		StartCoroutine(processFriendslist(result));
		StartCoroutine(fillFriendArea());
    }

	private void processFriendsJSON (JSONNode result) 
    {
		foreach (JSONNode account in result.AsArray) 
        {
			string _accountID = account["id"].Value;
			// Known ids are not replaced, which keeps their rows and check marks.
			if (!friendsEntryList.ContainsKey(_accountID) && _accountID != null) 
            {
				FriendInviteEntry newFriend = new FriendInviteEntry();
				newFriend.fbID = account["id"].Value;
				newFriend.name = account["name"].Value;
                newFriend.installed = account["installed"].Value == "true" ?  true : false;
                newFriend.forceImageUrl = account["picture"]["data"]["url"].Value;
				friendsEntryList.Add(newFriend.fbID, newFriend);
			}
			// Applies to new and existing entries, so an id first seen without the flag becomes
			// installed when a later response marks it; this method never clears the flag.
			if (account["installed"].Value == "true")
				friendsEntryList[_accountID].installed = true;
		}
    }

	private IEnumerator processFriendslist (FBResult result) 
    {
		// A failed response is only logged, and an empty data array also ends without changes.
		if (result.Error != null) {
			Debug.LogError(result.Error);
			yield break;
		} 
		JSONNode friendsList = JSON.Parse(result.Text);
        if (friendsList["data"].Count == 0) yield break;
		processFriendsJSON (friendsList["data"]);
    }

    public List<string> getSpentList()
	{
		List<string> _ret;
		// A new list is stored before it is returned, so ids the caller adds to it persist for
		// this purpose.
		if (spentFriends.ContainsKey(purpose)) 
		{
			_ret = spentFriends[purpose];
		} 
		else 
		{
			_ret = new List<string>();
			spentFriends.Add(purpose, _ret);
		}
		return _ret;
	}

    public void SendRequests() {

        if(loadSpinner.activeInHierarchy){
            return;
        }
        //	trim to the max allowed
        if(selectedList.Count > 50)
		{
            // Trimming comes before spent ids are removed, so fewer than 50 may be sent. Example:
            // 60 selected with 5 of the first 50 spent leaves 45.
            selectedList = selectedList.GetRange(0, 50);
		}

		// 	remove all entries already deliverd to the player
		List<string> _spentList = getSpentList();
		// Remove drops only the first match of each spent id.
		foreach (string fbid in _spentList) 
		{
			selectedList.Remove(fbid);
		}

		// 	set entries spendt and gray them out
		foreach (string fbid in selectedList) 
		{
			_spentList.Add(fbid);
			// Each id left must be a key of friendsEntryList for its row to be grayed.
			friendsEntryList[fbid].grayOut(); 
		}
		
		// send request to facebook according to the purpose of the screen
		switch (purpose) {
		case invitePurpose.requestLives:
			FB.AppRequest(LocalizationManager.GetFromKey("REQUEST_LIVES_MESSAGE"), null, string.Empty, selectedList.ToArray(),string.Empty, string.Empty, SocialManager.instance.PickFriendsForLifeAid);
			break;
		case invitePurpose.requestGateHelp:
			FB.AppRequest(LocalizationManager.GetFromKey("REQUEST_HELP_MESSAGE"), null,string.Empty, selectedList.ToArray(),string.Empty, string.Empty, SocialManager.instance.PickFriendsForUnlockLevel);
			break;
		case invitePurpose.sendLives:
			FB.AppRequest(LocalizationManager.GetFromKey("SHARE_LIVES_MESSAGE"), null, string.Empty, selectedList.ToArray(),string.Empty, string.Empty, SocialManager.instance.SendLivesToFriends);
			break;
		}
		
		// The screen closes right after the request is issued, without waiting for its callback.
		CloseMassInviteScreen();
	}

    public void ToggleAll () {
        if(loadSpinner.activeInHierarchy){
            return;
        }

        // Entries already in the new state are left alone, so a click selects or clears all rather
        // than flipping each one.
        bool newState = !allSelected;

        foreach (FriendInviteEntry fAccount in friendsEntryList.Values) 
        {
            if (fAccount.selected == newState) 
            {
                continue;
            }
            // While tab 2 is shown, friends without the game are skipped; entries hidden by a
            // search and spent entries are still toggled.
            if (!tab1.activeInHierarchy && !fAccount.installed) 
            {
                continue;
            }
            fAccount.toggleSelected();
        }
        allSelected = newState;
    }

    IEnumerator fillFriendArea () {
        // GetComponentInParent skips inactive objects, so tab 2 is switched on for the lookup and
        // row building and switched off afterwards.
        tab2.SetActive(true);
        tab2Scroller = tab2Grid.GetComponentInParent<UIScrollView>();
        int filler = 0;
        list = new List<FriendInviteEntry>(friendsEntryList.Values);
        int i=0;
        // Each position swaps with a random one from itself to the end, since Range's int upper
        // bound is exclusive; this is a Fisher-Yates shuffle.
        while (i<  list.Count){
            FriendInviteEntry temp = list[i];
            int randomIndex = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
            ++i;
        }
        foreach (FriendInviteEntry friend in list)
        {
            // Only the first 20 shuffled entries go into tab 1; every installed friend goes into
            // tab 2.
            if (filler < 20) 
            {
                drawFriendObject(friend, tab1Grid);
            }
            if (friend.installed) 
            {
                drawFriendObject(friend, tab2Grid);
            }
            ++filler;
        }
        tab2.SetActive(false);
        tab1Grid.Reposition();
        tab2Grid.Reposition();
        // The spinner is hidden only at the end of the frame, which unlocks SendRequests,
        // ToggleAll and ToggleTabs.
        yield return new WaitForEndOfFrame();
        loadSpinner.SetActive(false); 
    }

    private void drawFriendObject (FriendInviteEntry nFriend, UIGrid grid) 
    {
		// Spent friends get no new row for this purpose.
		if (spentFriends.ContainsKey(purpose) && spentFriends[purpose].Contains(nFriend.fbID)) {
			return;
		}
		// An existing check mark means this grid already has the friend's row.
		if (grid == tab1Grid && nFriend.checkMark != null) 
        {
			return;
		}
		if (grid == tab2Grid && nFriend.checkMarkPlayfriends != null) 
        {
			return;
		}

        GameObject friend = NGUITools.AddChild(grid.gameObject, friendPrefab);
		if (friend == null) {
			return;
		}
        friend.GetComponentInChildren<UILabel>().text = nFriend.name;
        FBPlayerFace faceScript = friend.GetComponentInChildren<FBPlayerFace>();
        if (grid == tab1Grid) 
        {
            // The prefab must contain check/check_mark; the object is stored per tab and starts
            // unchecked.
            nFriend.checkMark = friend.transform.FindChild("check/check_mark").gameObject;
            nFriend.checkMark.SetActive(false);
        }
        else 
        {
            nFriend.checkMarkPlayfriends = friend.transform.FindChild("check/check_mark").gameObject;
            nFriend.checkMarkPlayfriends.SetActive(false);
        }
        // A click toggles the entry itself, so the same friend's rows in both tabs share one
        // selection state.
        friend.GetComponent<UIButton>().simpleClick = () => {
            nFriend.toggleSelected();
        };
        
        if (faceScript != null) 
        {
            //	now preferring profile image from /invitable_friends call.
            if (!string.IsNullOrEmpty(nFriend.forceImageUrl)) {
                faceScript.forceURL(nFriend.forceImageUrl);
            }
            else {
                // Without a picture URL the image is looked up by Facebook id.
                faceScript.forceID(nFriend.fbID);
            }
        }
    }

	public void ToggleTabs () {
        if(loadSpinner.activeInHierarchy){
            return;
        }
		// The scroller of the tab being shown is looked up again, since searchForFriends uses it.
		if (tab1.activeInHierarchy) {
			tab1.SetActive(false);
			tab2.SetActive(true);
            tab2Scroller = tab2.GetComponentInChildren<UIScrollView>();
		} else {
			tab1.SetActive(true);
			tab2.SetActive(false);
            tab1Scroller = tab1.GetComponentInChildren<UIScrollView>();
		}
	}
    
    public void CloseMassInviteScreen () 
	{
		NGUIManager.instance.closeScreen();
        // Gate help returns to the friend gate page and state; the other purposes go back to the
        // world map.
        if(purpose == invitePurpose.requestGateHelp)
        {
			NGUIManager.returnToPage((int)MenuManager.States.FriendGate, "Screen - Friendgate");
            MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.FriendGate, "Screen - Friendgate");
        } 
        else 
        {
        	NGUIManager.instance.LoadWorldMap();
		}
    }
}
