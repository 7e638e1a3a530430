/*
 * Plays a coin-flight effect using a fixed pool of UI coin objects. Awake builds the pool and
 * keeps it, and this object, across scene loads. The static PlayCoinEffect starts SpawnCoins on
 * the single instance, which launches one MoveCoin coroutine per coin while activeCoins stays
 * below the pool size. When a coin lands, CoinArrived pops this icon to scale one and Update eases
 * it back. OnLevelWasLoaded points coinIconCurrent at the game HUD icon or the map icon.
 */
using System;
using Holoville.HOTween;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinReward : MonoBehaviour {
	private static CoinReward _instance;
	public float duration = 0.8f;
	List<GameObject> coins;
	public int activeCoins = 0;
	UITexture texture;
	/// <summary>
	/// Pool size, cap on coins in flight, and divisor of the launch spacing.
	/// </summary>
	int poolLimit = 15;
	public Texture coinTexture;
	public UISprite bar;

	private Vector3 defaultScale;
	public Transform coinIconCurrent;
	public Transform coinIconGame;
	public Transform coinIconMap;
	public AnimationCurve movement;
	public AnimationCurve offset;
	public AnimationCurve size;
	public AnimationCurve rotation;
	void Awake() {
		_instance = this;
		defaultScale = transform.localScale;
		texture = GetComponent<UITexture>();
		coins = new List<GameObject>();
		coinIconCurrent = transform;
		DontDestroyOnLoad(gameObject);
		for(int i=0; i<poolLimit; i++) {
			GameObject go = new GameObject("Reward_Coin");
			go.transform.parent = coinIconCurrent.root;
			UITexture tex = go.AddComponent<UITexture>();
			tex.depth = 90;
			tex.color = new Color(1, 1, 1, 0.5f);
			tex.mainTexture = coinTexture;
			coins.Add(go);
			go.SetActive(false);
			DontDestroyOnLoad(go);
		}
	}
	void Start () {
		UpdateBar();
	}
	void Update() {
		// MoveTowards with maxDelta deltaTime closes the scale gap by at most one unit per second
		// after each pop.
		transform.localScale = Vector3.MoveTowards(transform.localScale, defaultScale, Time.deltaTime);
	}
	public static void PlayCoinEffect(int numberOfCoins, Vector2 position) {
		// StartCoroutine fails on an inactive object, so the effect is dropped instead.
		if (!_instance.gameObject.activeInHierarchy) {
			return;
		}
		_instance.StartCoroutine(_instance.SpawnCoins(numberOfCoins, position, _instance.coinIconCurrent));
	}
	private IEnumerator SpawnCoins(int numberOfCoins, Vector2 position, Transform endTransform) {
		int i = 0;
		// i advances only when a coin launches; with the pool full the loop retries each frame.
		// With duration 0.8 and 15 coins, launches are about 0.053 s apart.
		while(i < numberOfCoins) {
			if (activeCoins < poolLimit) {
				activeCoins++;
				StartCoroutine(MoveCoin(GetInactiveCoin(), position, endTransform));
				AudioSystem.PlayByKey("ccb_ui_ChipCoin", false, false);
				i++;
				yield return new WaitForSeconds(duration/poolLimit);
			}
			yield return null;
		}
	}
	private GameObject GetInactiveCoin() {
		foreach(GameObject coin in coins) {
			if (!coin.activeSelf) {
				return coin;
			}
		}
		return null;
	}
	private IEnumerator MoveCoin(GameObject go, Vector2 from, Transform endTransform) {
		go.SetActive(true);
		go.layer = NGUIManager.instance.gameObject.layer;
		float timer = 0;
		float xOffset = UnityEngine.Random.Range(-0.00025f, 0.00025f)*Screen.width;
		go.transform.parent = coinIconCurrent.root;
		// Shifts screen coordinates so the screen centre is the origin: point (0,0) becomes local
		// (-width/2, -height/2).
		go.transform.localPosition = new Vector3(from.x - Screen.width/2, from.y - Screen.height/2, 0);
		Vector3 fromPos = go.transform.position;
		go.transform.parent = coinIconCurrent.parent;
		Vector3 toPos = endTransform.position;
		toPos.z = fromPos.z;
		while(timer < duration && go != null) {
			timer += Time.deltaTime;
			go.transform.position = Vector3.Lerp(fromPos, toPos, movement.Evaluate(timer/duration));
			go.transform.localScale = Vector3.one * size.Evaluate(timer/duration);
			go.transform.position += new Vector3(xOffset*offset.Evaluate(timer / duration), 0, 0);
			go.transform.eulerAngles = new Vector3(0, 0, 360 * rotation.Evaluate(timer / duration));
			yield return null;
		}

		CoinArrived();
		go.SetActive(false);
		activeCoins--;
	}
	private void CoinArrived() {
		transform.localScale = Vector3.one;
		UpdateBar();
	}
	public void UpdateBar() {
    }
	void OnLevelWasLoaded(int level) {
		if (Application.loadedLevelName == "Game") {
			coinIconGame = HudCommander.instance.chipCoinUiTex.transform;
			if (coinIconGame != null) {
				coinIconCurrent = coinIconGame;
            }
		} else {
			coinIconCurrent = coinIconMap;
		}
    }
}
