/*
 * Shows the player's coin and neutrino totals from Statistics.globalStats, animates them toward
 * the current values whenever the pane is shown, and opens the store on the matching tab when a
 * total is clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyPaneView : MonoBehaviour {
	public UILabel chipcoinsLabel;
	public UILabel netroliumLabel;
	public bool _isInteractable = true;
	private Collider[] colliders;
    /// <summary>
    /// Setting this enables or disables every collider found under the pane in Awake, so the pane
    /// ignores clicks while false.
    /// </summary>
    public bool IsInteractable {
		get { return _isInteractable; }
		set {
			_isInteractable = value;
			foreach (Collider c in colliders)
				c.enabled = _isInteractable;
		}
	}

	// Use this for initialization
	void Awake () {
		colliders = gameObject.GetComponentsInChildren<Collider>();
		chipcoinsLabel.text = Statistics.globalStats.GetCoins().ToString();
		netroliumLabel.text = Statistics.globalStats.GetNetrinos().ToString();
	}
	
	void OnEnable () {
      	MenuTransition.Open(gameObject);
	}

	public void TogglePane (bool state, bool interactive) {
		if (Statistics.globalStats == null)
			return;
		
		gameObject.SetActive (state);
		IsInteractable = interactive;

		if (state) {
			Logic.mainLogic.StartCoroutine (currencyCountup (chipcoinsLabel, Statistics.globalStats.GetCoins(), true, 450));
			Logic.mainLogic.StartCoroutine (currencyCountup (netroliumLabel, Statistics.globalStats.GetNetrinos(), false, 450));
		}
	}

	public void CurrencyPaneClickHandler (string resourceName) {
		switch (resourceName) {
			// Any other name leaves the store tab as it was, and the store still opens.
			case "Neutrinos": 	StoreView.currentTab = 1; break;
			case "Chipcoins": 	StoreView.currentTab = 0; break;
		}

		MenuManager.mainMenuManager.ChangeState ((int)MenuManager.States.Store, "Screen - Shop");
	}

	private IEnumerator currencyCountup (UILabel label, int realValue, bool coins, int currencyPerIcon) {
		int shownCurrency = 0;
		// A label reading "O" is not parsed; the real value is written at once, with no effect
		// played.
		if (label.text != "O")
			shownCurrency = int.Parse (label.text);

		if (label.text == "O") {
			label.text = string.Empty + realValue;
			yield break;
		}
		if (shownCurrency < realValue) {
			label.text = Mathf.Min (shownCurrency+currencyPerIcon, realValue).ToString();
			if (coins)
				CoinReward.PlayCoinEffect (1, new Vector2 (Screen.width/2, Screen.height/2));
			else
				NetroliumReward.PlayNetroliumEffect (1, new Vector2 (Screen.width/2, Screen.height/2));
		}
		if (shownCurrency > realValue) {
			label.text = Mathf.Max (shownCurrency-currencyPerIcon, realValue).ToString();
		}

		// Each repeat, 0.1 seconds later, grows the step by a tenth, rounded down: counting from 0
		// to 1000 with step 450 shows 450, then 945 (step 495), then 1000 (capped, step 544).
		// Counting down plays no effect.
		if (int.Parse (label.text) != realValue) {
			yield return new WaitForSeconds (0.1f);
			StartCoroutine (currencyCountup (label, realValue, coins, currencyPerIcon+Mathf.FloorToInt(0.1f*currencyPerIcon)));
		}
	}
}
