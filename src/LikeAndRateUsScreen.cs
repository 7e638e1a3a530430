/*
 * Shows a like banner first, a rating banner once liked, and hides itself once both are done, with
 * the flags held in static fields and read from PlayerPrefs in Awake. Each button handler sets its
 * flag and closes the screen.
 */
using UnityEngine;

public class LikeAndRateUsScreen : MonoBehaviour {

	public Texture2D[] banners;
	public GameObject[] likeGameObjects;
	public GameObject[] rateGameObjects;
	public UITexture backgroundUiTexture;
	
	public static bool liked = false;
	public static bool rated = false;
	
	private void Awake() {
		// Only a stored value of 1 counts as true; a missing key leaves the static flag unchanged.
		if(PlayerPrefs.HasKey("likedUs")) {
			if(PlayerPrefs.GetInt("likedUs") == 1) {
				liked = true;
			} else {
				liked = false;
			}
		}
		if(PlayerPrefs.HasKey("ratedUs")) {
			if(PlayerPrefs.GetInt("ratedUs") == 1) {
				rated = true;
			} else {
				rated = false;
			}
		}
	}

	private void OnEnable() {
		// Both groups are hidden first, so only the group chosen below ends up active.
		foreach(GameObject go in likeGameObjects) {
			go.SetActive(false);
		}
		foreach(GameObject go in rateGameObjects) {
			go.SetActive(false);
		}

		// Being liked according to SocialManager skips the like banner.
		if(SocialManager.likesMe)
			liked = true;

		if(!liked) {
			backgroundUiTexture.mainTexture = banners[0];
			backgroundUiTexture.width = 2048;
			backgroundUiTexture.height = 643;
			backgroundUiTexture.transform.localPosition = Vector3.zero;
			foreach(GameObject go in likeGameObjects) {
				go.SetActive(true);
			}
		} else if(!rated) {
			backgroundUiTexture.mainTexture = banners[1];
			backgroundUiTexture.width = 2048;
			backgroundUiTexture.height = 924;
			backgroundUiTexture.transform.localPosition = Vector3.up*70f;
			foreach(GameObject go in rateGameObjects) {
				go.SetActive(true);
			}
		} else {
			gameObject.SetActive(false);
		}
	}
	
	public void LikeButtonHandler() {
		liked = true;
		SocialManager.LikeForMysterybox();
		NGUIManager.instance.closeScreen();
	}
	
	public void RateButtonHandler() {
		rated = true;
		Application.OpenURL("market://details?id=com.evbevan.clickclickboom");
		
		PlayerPrefs.SetInt("ratedUs", 1);
		NGUIManager.instance.closeScreen();
	}
	
	public void CancelButton() {
		NGUIManager.instance.closeScreen();
	}
}
