/*
 * Static entry points show, hide and refresh a header with coins, hard currency and lives. When an
 * NGUIManager instance exists, the calls forward to its header bar instead. Otherwise they act on
 * the displays of the instance that last ran Awake, and return silently if none has.
 */
using UnityEngine;

public class ToolbarManager : MonoBehaviour {

	public GameObject CoinDisplay;
	public GameObject LifeDisplay;
	public GameObject HardCurrencyDisplay;

	public TextMesh coinsCounter;
	public TextMesh hardcurrencyCounter;
	public TextMesh lifeCounter;
	public TextMesh lifeTimerText;

	public static ToolbarManager sharedManager;

	void Awake () {
		sharedManager = this;
	}

	public static void updateCoins(){

		// Unlike Show and Hide, this does not return after toggling the header bar, so the
		// TextMesh counters are still refreshed when a shared manager exists.
		if (NGUIManager.instance != null)
			NGUIManager.instance.toggleHeaderBar(true, true);

		if (sharedManager == null) return;
		sharedManager.coinsCounter.text = "" + Statistics.globalStats.GetCoins();
		sharedManager.hardcurrencyCounter.text = "" + Statistics.globalStats.GetNetrinos();
	}

	public static void Hide(bool showCoins = false){

		if(NGUIManager.instance != null) {
			NGUIManager.instance.toggleHeaderBar(false, true);
			return;
		}


		if (sharedManager == null) return;
		// The showCoins flag can keep only the coin display visible; lives and hard currency are
		// always hidden.
		sharedManager.CoinDisplay			.gameObject.SetActive(showCoins);
		sharedManager.LifeDisplay			.gameObject.SetActive(false);
		sharedManager.HardCurrencyDisplay	.gameObject.SetActive(false);
	}
	
	public static void Show (){
		
		if(NGUIManager.instance != null) {
			NGUIManager.instance.toggleHeaderBar(true, true);
			return;
		}
		

		if (sharedManager == null) return;

		float gameRatio		= Screen.width * 1f / (Screen.height * 1f);
		// The aspect ratio is rounded to tenths, times ten: 1920×1080 gives 1.78, then 17.8, then
		// 18. Any ratio from 1.75 up to, but not including, 1.85 gets the alternate layout below.
		gameRatio			= Mathf.Round(gameRatio * 10f);
		if(gameRatio == 18)
		{
			sharedManager.CoinDisplay.transform.localPosition			= new Vector3(4.8f / 10f, 1.3f	  , 0f);
			sharedManager.HardCurrencyDisplay.transform.localPosition	= new Vector3(3.3f / 10f, 1.3f	  , 0f);
			sharedManager.LifeDisplay.transform.localPosition 			= new Vector3(-4.5f/ 10f, 1.67f,-0.11f);	
		}

		sharedManager.CoinDisplay			.gameObject.SetActive(true);
		sharedManager.LifeDisplay			.gameObject.SetActive(true);
		sharedManager.HardCurrencyDisplay	.gameObject.SetActive(true);
		updateCoins();
	}
	
	void Update () {
	

	}

}
