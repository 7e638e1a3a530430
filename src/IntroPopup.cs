/*
 * Loads the pregame settings from the game server for this device and turns them into static hooks
 * on NGUImap: an info popup action, a daily reward action and its countdown. It also schedules or
 * removes the daily reward notification and can turn on the coin doubler. refreshPregame reruns
 * the load on the instance set in Start, and showPopup runs the info action once the loaded data
 * allows it.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

public class IntroPopup : MonoBehaviour {

	private bool popupShown = false;
	private JSONNode vars;
	public static IntroPopup instance;
	private bool armedNotification = false;
	
	private static int secondsLeft = 10;
	
	// Use this for initialization
	void Start () {
		instance = this;
		StartCoroutine(loadPregamePopup());
	}

	static public void refreshPregame(bool forceReset = false)
	{
		if (IntroPopup.instance != null)
			IntroPopup.instance.StartCoroutine(IntroPopup.instance.loadPregamePopup(forceReset));
	}
	
	public void showPopup() {
		if (NGUIManager.instance == null)
			return;
		
		if (vars == null)
			return;
		
		if (vars["data"] == null)
			return;
		
		if (popupShown)
			return;
		// Only the first data entry decides; popupShown is set by the info action itself, so
		// showPopup runs it at most once per instance.
		if (vars["data"][0]["show"].Value != "1")
			return;
		if (NGUImap.dailyInfoAction != null)
			NGUImap.dailyInfoAction ();
		
	}

	
	public System.Collections.IEnumerator loadPregamePopup(bool forceReset = false) {
		// While a reward action is still waiting to be used, no reload happens.
		if (NGUImap.dailyRewardAction != null)
		{
			yield break;
		}

		WWWForm form = new WWWForm();
		form.AddField("device", SystemInfo.deviceUniqueIdentifier);
		if (forceReset)
		{
			form.AddField("force_reset", 49);
		}
		
		WWW request = new WWW (
			"http://api.game-server.example/pregame/"+CDNManager.versionNumber,
			form);
		yield return request;
		// On a failed request all three hooks are cleared, so no reward from an earlier load stays
		// offered.
		if (request.error != null) {
			
			NGUImap.dailyInfoAction = null;
			NGUImap.dailyRewardCountdown = 0f;
			NGUImap.dailyRewardAction = null;
			yield break;
		}
		
		vars = JSONNode.Parse (request.text);
		SimpleJSON.JSONNode pop = vars["data"][0];
		
		secondsLeft = vars["loadup"].AsInt;
		if (vars["loadup"].AsInt > 0) 
		{
			NGUImap.dailyRewardCountdown = vars["countdown"].AsFloat;
			// armedNotification is set by an earlier mysterybox load, so the next load reporting a
			// loadup above zero schedules the notification, then disarms it.
			if (armedNotification)
			{
				NotificationManager.SetNotification("daily_reward", vars["countdown"].AsDouble, "PUSHNOT_XMASMBOX_READY");
			}
			armedNotification = false;
		}
		else
			NotificationManager.RemoveNotification("daily_reward");

		if (vars["coindoubler"].AsInt > 0)
		{
			Statistics.activateCoinDoubler();
		}

		System.Action dailyReward = delegate() {
			NGUIManager.instance.closePopupBySize(false);
		};

		if (pop["leadtoview"].Value == "mysterybox") {
			armedNotification = true;
			secondsLeft = pop["interval"].AsInt;
			NGUImap.dailyInfoAction = delegate() {
				NGUIManager.instance.popup (
					LocalizationManager.GetFromKey (vars["data"][0]["text_key"].Value),
					LocalizationManager.GetFromKey (vars["data"][0]["headline_key"].Value),
					null,
					dailyReward,
					false,
					"Ok!");
				popupShown = true;
			};
			// The reward is offered when the entry says so or when the countdown is already
			// negative; using it clears itself and reloads with force_reset.
			if (pop["reward"].Value == "true" || vars["countdown"].AsFloat < 0f) {
				NGUImap.dailyRewardAction = delegate() {
					NGUImap.dailyRewardCountdown = secondsLeft;
					NGUIManager.instance.OpenMysteryBoxesScreen (3, (int)MenuManager.States.WorldMap, "Screen - Map", true);
					NGUImap.dailyRewardAction = null;
					IntroPopup.refreshPregame(true);
				};
			} else {
				NGUImap.dailyRewardAction = null;
			}
		}
	}
}
