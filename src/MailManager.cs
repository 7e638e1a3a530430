/*
 * Drives the inbox screen: it shows each pending social offer as a speech-bubble entry in a
 * scrollable grid, lets the player tick entries, and acts on the ticked ones. listOfMails builds
 * the grid from SocialManager.socialOffers, reusing each offer's inboxEntry. checkAll and the
 * per-entry click handlers set highlighted, and processCheckedMarks passes highlighted offers to
 * openMail. openMail acts on the offer's currency, then claims the gift on the server through
 * killMail. Actions that need the social login start the connect flow instead when the player
 * isn't logged in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MailManager : MonoBehaviour, ILocalizable {

	public GameObject speechBubble; 
	public UIScrollView scrollview;
	public Transform innerGrid;
	public GameObject connectButton;
	public GameObject noMessagesLabel;

	GameObject[] buttonList;
	/// <summary>
	/// Used by addRandomMail and to size buttonList; the displayed entries come from
	/// SocialManager.socialOffers instead.
	/// </summary>
	public static System.Collections.ArrayList MailList;

	/// <summary>
	/// Set in Awake, so the most recently awakened manager is the one referenced.
	/// </summary>
	public static MailManager mainMailManager;

	void Awake() {

		mainMailManager = this;
		MailList = new System.Collections.ArrayList ();
	}

	#region ILocalizable implementation

	void ILocalizable.SetStrings () {
	}

	#endregion

	/// <summary>
	/// Destroys whatever objects buttonList holds; does nothing before listOfMails has created the
	/// array.
	/// </summary>
	public void cleanup() {
		if (buttonList == null) return;

		for (int i = 0; i < buttonList.Length; i++) {
			Destroy(buttonList[i]);
		}
	}

	void LogCallback(FBResult response) {
		Debug.Log(response.Text+string.Empty + response.Error);
	}

	/// <summary>
	/// Replaces MailList with a fresh list, and rebuilds the grid only when social box data exists.
	/// </summary>
	public void loadSocialInteractions() {
		MailList.Clear();
		MailList = new ArrayList();

		if(SocialManager.socialBoxData == null) {

			return;
		} else {
			listOfMails();
		}
	}

	public void checkClickeds() {
		processCheckedMarks();
	}

	public void requestHelpFromFriends() {
		if (!FB.IsLoggedIn) {
			SocialManager.instance.connectToFacebook(false);
		} else {
			MassInviteScreen.purpose = MassInviteScreen.invitePurpose.requestLives;
			MenuManager.mainMenuManager.ChangeState((int)MenuManager.States.MassInvite, "Screen - Mass Invite");
		}
	}

	public void sendGifts(string fbid) {
		if (!FB.IsLoggedIn) {
			SocialManager.instance.connectToFacebook(false);
		} else {
			// The payload is a single-quoted JSON-like object listing the recipient id, e.g.
			// {'to':[123]} for id 123.
			SocialManager.instance.SendLivesToFriends("{'to':[" + fbid + "]}");
			SocialManager.instance.pushSentLife(fbid);
		}
	}

	/// <summary>
	/// Records a key from a friend for the current gate. Each gate has three PlayerPrefs slots,
	/// gatekey_&lt;gate&gt;_1 to _3, and a new sender id fills the first empty one; filling the
	/// third opens the gate. With slots 1 and 2 holding A and B, a key from C fills slot 3 and
	/// opens the gate, while a second key from A stores nothing.
	/// </summary>
	public void unlockedFriendgate(string fbid) {
		if (!FB.IsLoggedIn) {
			SocialManager.instance.connectToFacebook(false);
		} else {

            // Set before any check, so the map redraws even when no gate is linked.
            NGUImap.instance.redrawMapArmed = true;
			if (NGUImap.currentGate == null) {
				Debug.LogError ("There was no gate!!");
				NGUIManager.instance.popup("No gate", "Server error, player is not linked to any gates.", null, null, false, "Ok!", null, false, true);
			} else {
                GA.API.Design.NewEvent("friendgate:" + NGUImap.currentGate.gateID + ":gotkey");
				// An id already in any slot is ignored, so one friend can't fill two slots.
				if (PlayerPrefs.GetString("gatekey_" + NGUImap.currentGate.gateID + "_1") != fbid &&
				    PlayerPrefs.GetString("gatekey_" + NGUImap.currentGate.gateID + "_2") != fbid &&
				    PlayerPrefs.GetString("gatekey_" + NGUImap.currentGate.gateID + "_3") != fbid) {

					if (fbid == null || fbid == string.Empty) {
						NGUIManager.instance.popup("Server error", "Incorrect key gift id.", null, null, false, "Ok!", null, false, true);
					} else {
						if (!PlayerPrefs.HasKey("gatekey_" + NGUImap.currentGate.gateID + "_1")) {
							PlayerPrefs.SetString("gatekey_" + NGUImap.currentGate.gateID + "_1", fbid);
							Debug.Log ("Filled first slot");
						} else if (!PlayerPrefs.HasKey("gatekey_" + NGUImap.currentGate.gateID + "_2")) {
							PlayerPrefs.SetString("gatekey_" + NGUImap.currentGate.gateID + "_2", fbid);
							Debug.Log ("Filled second slot");
						} else if (!PlayerPrefs.HasKey("gatekey_" + NGUImap.currentGate.gateID + "_3")) {
							PlayerPrefs.SetString("gatekey_" + NGUImap.currentGate.gateID + "_3", fbid);
                            NGUImap.currentGate.forceGateOpen();
                            NotificationManager.RemoveNotification("friend_gate_waited");
							Debug.Log ("Filled third slot");
						} else {
                            NotificationManager.RemoveNotification("friend_gate_waited");
							NGUImap.currentGate.forceGateOpen();
						}				
					}
				}
			}
		}
	}


	public void sendKeys(string fbid) {
		if (!FB.IsLoggedIn) {
			SocialManager.instance.connectToFacebook(false);
		} else {
			SocialManager.instance.SendKeysToFriends("{'to':[" + fbid + "]}");
		}
	}
    /// <summary>
    /// Posts the sender and player ids to claim the gift, then refreshes the inbox badge once the
    /// request finishes, whatever its result.
    /// </summary>
    public IEnumerator killMail(string senderid)
    {
        var form = new WWWForm();
        form.AddField("sender", senderid);
        form.AddField("userid", SocialManager.FacebookIdentifier());
        var urlFetch = new WWW("http://api.game-backend.example/playergift_claim", form);

        yield return urlFetch;

        InboxBadge.instance.refreshBadge();
    }

    /// <summary>
    /// Acts on the offer by its currency: it adds a life, sends a life or key back, or records a
    /// gate key. An unknown currency does nothing here but is still claimed when logged in.
    /// </summary>
    public void openMail(SocialOffer mailOpened) {

		switch(mailOpened.currency) {
		case "lifegift":
			//getlife
			Statistics.globalStats.AddLife(1);
			break;
		case "liferequest":
			//sendlife
			sendGifts(mailOpened.friend_id);
			break;
		case "gaterequest":
			//sendkey
			sendKeys(mailOpened.friend_id);
			break;
		case "key":
			//gotkey
			if (!FB.IsLoggedIn) {
				SocialManager.instance.connectToFacebook(false);
			} else {
				unlockedFriendgate(mailOpened.friend_id);
			}
			
			break;
		}

        // Claiming is skipped when logged out, so the offer stays on the server.
        if (FB.IsLoggedIn)
        {
            StartCoroutine(killMail(mailOpened.friend_id));
        }
	}


	/// <summary>
	/// Builds a mail with a random sender name and content. Integer Random.Range excludes its upper
	/// bound, so the name switch draws 1 to 5 and the content switch 1 to 4.
	/// </summary>
	public void addRandomMail () {
		Mail m = new Mail();
		string fName = "bob";
		
		switch (UnityEngine.Random.Range(1,6)) {
		case 1:
			fName = "ricky";
			break;
		case 2:
			fName = "samuel";
			break;
		case 3:
			fName = "mike";
			break;
		case 4:
			fName = "joshua";
			break;
		case 5:
			fName = "jessica";
			break;
		default:
			break;
		}
		
		switch (UnityEngine.Random.Range(1,5)) {
		case 1:
		default:
			m.headline = fName + " sent you 200 coins";
			m.contains = GameCurrency.coins;
			break;
		case 2:
			m.headline = fName + " sent you a LIFE";
			m.contains = GameCurrency.life;
			break;
		case 3:
			m.headline = fName + " aided you through a gate";
			m.contains = GameCurrency.assistance;
			break;
		case 4:
			m.headline = fName + " asked you for lives";
			m.contains = GameCurrency.life_request;
			break;
		}

		MailList.Add(m);
	}

    /// <summary>
    /// Does nothing until scrollview and SocialManager exist. For an authed record it starts a
    /// friends-and-actions fetch, and it lists the offers already held without waiting for that
    /// fetch.
    /// </summary>
    void OnEnable()
    {
		if (scrollview == null) return;
		if (SocialManager.instance == null) return;

		if (SocialManager.AuthedRecord()) {
			SocialManager.instance.StartCoroutine(SocialManager.instance.getFriendsAndActions());
		}

		listOfMails();



        MenuTransition.Open(gameObject);
    }


	public void fbConnect() {
		SocialManager.instance.connectToFacebook(false);
	}

	public void listOfMails() {
		if (innerGrid == null) return;

		// Without an authed record, only the connect button is shown.
		if (!SocialManager.AuthedRecord()) {
			innerGrid.gameObject.SetActive(false);
			connectButton.SetActive(true);
			return;
		} else {
			innerGrid.gameObject.SetActive(true);
			connectButton.SetActive(false);
		}
				
		// Hides every previous entry; entries for current offers are shown again below.
		foreach (Transform child in innerGrid) {
			child.gameObject.SetActive(false);
			innerGrid.GetComponent<UIGrid>().Reposition();
			scrollview.ResetPosition();
		}

		if (MailList == null) return;
		if (speechBubble == null) return;

		buttonList = new GameObject[MailList.Count * 2];
		if (SocialManager.socialOffers.Count > 0) {
			noMessagesLabel.SetActive(false);
		} else {
			noMessagesLabel.SetActive(true);
		}

		// Each offer keeps its bubble in inboxEntry, so entries are created once and reused on
		// later rebuilds.
		foreach(SocialOffer entry in SocialManager.socialOffers) {
			if (entry.inboxEntry == null) {
				entry.inboxEntry = (GameObject)Instantiate(speechBubble);
			}
			
			string message = entry.message;
			// An empty server message falls back to localized text chosen by currency; other
			// currencies keep the empty text.
			if (message == null || message == string.Empty) {
				switch(entry.currency) {
				case "lifegift":
					message = LocalizationManager.GetFromKey("INBOX_GOT_A_LIFE");
					break;
				case "liferequest":
					message = LocalizationManager.GetFromKey("INBOX_WANTS_A_LIFE");
					break;
				case "gaterequest":
					message = LocalizationManager.GetFromKey("INBOX_WANTS_HELP");
					break;
				case "key":
					message = LocalizationManager.GetFromKey("INBOX_SEND_LIFE_PROMPT");
					break;
				}
			}

			// Copy for the click closure, so each handler toggles its own offer rather than
			// sharing the loop variable.
			SocialOffer localEntry = entry;

			entry.inboxEntry.gameObject.SetActive(true);
			entry.inboxEntry.transform.parent = innerGrid;
			entry.inboxEntry.transform.localScale = new Vector3(1,1,1);

            // A bubble without a label is shown but gets no text, avatar or click handler.
            if (entry.inboxEntry.GetComponentInChildren<UILabel>() == null)
            {
                continue;
            }

			entry.inboxEntry.GetComponentInChildren<UILabel>().text = message;
			entry.inboxEntry.GetComponentInChildren<FBPlayerFace>().forceID(entry.friend_id);
			entry.inboxEntry.GetComponentInChildren<UIButton>().simpleClick = () =>
			{
				localEntry.highlighted = !localEntry.highlighted;
				localEntry.inboxEntry.transform.Find("checkmark").gameObject.SetActive(localEntry.highlighted);
			};
	
			// Restores the tick state of an offer reused from an earlier listing.
			entry.inboxEntry.transform.Find("checkmark").gameObject.SetActive(localEntry.highlighted);

		}

		innerGrid.GetComponent<UIGrid>().Reposition();
		innerGrid.GetComponent<UIGrid>().repositionNow = true;
		scrollview.ResetPosition();

		if (InboxBadge.instance != null) {
			InboxBadge.instance.refreshBadge();
		}
	}

	/// <summary>
	/// Opens, removes and hides the first highlighted offer, then restarts from the top, because
	/// the list can't be enumerated further after Remove. With three ticked offers this recurses
	/// three times, and the final pass, finding none, rebuilds the grid.
	/// </summary>
	public void processCheckedMarks() {
		foreach(SocialOffer offer in SocialManager.socialOffers) {
            if (offer.highlighted)
            {
                openMail(offer);
				SocialManager.socialOffers.Remove(offer);
				offer.inboxEntry.gameObject.SetActive(false);
				NGUITools.SetActive(offer.inboxEntry.gameObject, false);
				processCheckedMarks();
				return;
            }
		}
		listOfMails();
	}

	/// <summary>
	/// Ticks every offer and shows its checkmark. Needs each offer's inboxEntry to exist, so
	/// listOfMails must have run first.
	/// </summary>
	public void checkAll() {
		foreach(SocialOffer offer in SocialManager.socialOffers) {
			offer.highlighted = true;
			offer.inboxEntry.transform.Find("checkmark").gameObject.SetActive(offer.highlighted);
		}
        InboxBadge.instance.refreshBadge();
	}



}
