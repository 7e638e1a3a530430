using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class UnlockTimer : MonoBehaviour {
	public static int currentGateID = 0;

	public static bool timerEnabled = false;

	/// <summary>
	/// Holds the moment the wait started; the unlock time is this plus
	/// Economy.friendGateUnlockDelay seconds.
	/// </summary>
	public static DateTime gateReleaseDate = DateTime.Now;

	public static int lastGateIndex = -1;

	// Use this for initialization
	void Start () {
		// Both keys must be present; UnlockGate deletes both, so after an unlock nothing is
		// restored here.
		if (PlayerPrefs.HasKey("lastGateString") && PlayerPrefs.HasKey("lastGateIndex")) {
			// Load timer
			string dateString = PlayerPrefs.GetString ("lastGateString");
			// Parsed with the invariant culture used when saving, so a change of device culture
			// between sessions reads the same moment.
			gateReleaseDate = DateTime.Parse (dateString, CultureInfo.InvariantCulture);

			// Load gate index
			lastGateIndex = PlayerPrefs.GetInt("lastGateIndex");

			// Check if enough time has passed, then unlock or display
			int seconds = (int)(gateReleaseDate - DateTime.Now).TotalSeconds + Economy.friendGateUnlockDelay;

			if (seconds <= 0) {
				// Unlock gate
				timerEnabled = false;
				UnlockGate();
			} else {
				// Delay is still going on
				timerEnabled = true;
			}
		}
	}

	/// <summary>
	/// Returns true only the first time a given gate index is seen; that call starts the timer and
	/// schedules the notification.
	/// </summary>
	public static bool IsNewFriendGate(int gateIndex) {
		if (PlayerPrefs.HasKey("lastGateIndex")) {
			lastGateIndex = PlayerPrefs.GetInt("lastGateIndex");
		}
		if (lastGateIndex != gateIndex) {
			// New gate

			// Save time
			PlayerPrefs.SetString("lastGateString", DateTime.Now.ToString(CultureInfo.InvariantCulture));
			PlayerPrefs.SetInt("lastGateIndex", gateIndex);

			gateReleaseDate = DateTime.Now;
			timerEnabled = true;

			// The notification is scheduled with the same delay the timer counts down.
			NotificationManager.SetNotification("friend_gate_waited", Economy.friendGateUnlockDelay, "FRIEND_GATE_WAITED_BODY");
			return true;
		}

		// Was not a new gate

		return false;
	}

	public static string countDownText() {
		// Shows the literal "debug done" when no timer is running.
		if (!timerEnabled) { return "debug done"; }

		int seconds = (int)(gateReleaseDate - DateTime.Now).TotalSeconds + Economy.friendGateUnlockDelay;
		// Clamped so a passed deadline shows zero rather than negative values.
		seconds = Mathf.Max(seconds, 0);

		int minutes = seconds / 60;
		int remainingSeconds = seconds % 60;

		int hours = 0;
		int days = 0;
		// Above one hour only the two largest units are shown; for example 90061 seconds shows 1
		// day 1 hour.
		if (minutes >= 60) {
			// Have over an hour to wait
			hours = minutes / 60;
			minutes = minutes % 60;
			if (hours >= 24) {
				// Have over a day to wait
				days = hours / 24;
				hours = hours % 24;
				return"" + days + LocalizationManager.GetFromKey("TIMER_DAYS") +
					"  " + hours + LocalizationManager.GetFromKey("TIMER_HOURS");
			}
			else {
				return"" + hours + LocalizationManager.GetFromKey("TIMER_HOURS") +
					"  " + minutes + LocalizationManager.GetFromKey("TIMER_MINUTES");
			}
		}
		else {
			return "" + minutes + LocalizationManager.GetFromKey("TIMER_MINUTES") +
				"  " + remainingSeconds + LocalizationManager.GetFromKey("TIMER_SECONDS");
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Continiously update GUI and check timer
		if (!timerEnabled) { return; }

		// Check if enough time has passed, then unlock or display
		int seconds = (int)(gateReleaseDate - DateTime.Now).TotalSeconds + Economy.friendGateUnlockDelay;

		if (seconds <= 0) {
			// Unlock gate
			timerEnabled = false;
			UnlockGate();
		}
	}

	/// <summary>
	/// Writes all three gate keys as "waited", clears the saved timer and refreshes the map.
	/// </summary>
	void UnlockGate() {
		PlayerPrefs.SetString("gatekey_" + lastGateIndex + "_1", "waited");
		PlayerPrefs.SetString("gatekey_" + lastGateIndex + "_2", "waited");
		PlayerPrefs.SetString("gatekey_" + lastGateIndex + "_3", "waited");

		PlayerPrefs.DeleteKey("lastGateString");
		PlayerPrefs.DeleteKey("lastGateIndex");

		NGUImap.currentGate.forceGateOpen();
		NGUImap.currentGate.markDone();
		NGUImap.instance.redrawMapArmed = true;
		
		// Clear old keys, also request new
		StartCoroutine(RequestHelpScreen.instance.clearOldKeys());
		// Repopulate the map
		NGUImap.instance.popuplateMap();
		NGUIManager man = NGUIManager.instance;
		// Closes only if the shown screen is the friend gate screen.
		if (man.shownScreen.transform.name == "Screen - Friendgate") {
			man.closeScreen();
		}
		NotificationManager.RemoveNotification("friend_gate_waited");
	}
}
