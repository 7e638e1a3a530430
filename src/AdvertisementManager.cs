/*
 * Loads a stored ad type and user ID from PlayerPrefs at Start, and ShowAdvertisement passes that
 * ID to two external registration calls.
 */
using UnityEngine;
using SimpleJSON;

public class AdvertisementManager : MonoBehaviour
{ 
	public static int adType;

	void Awake()
	{

	}
	
	void Start()
	{ 
		if(PlayerPrefs.HasKey("ad_type"))
		{
			adType = PlayerPrefs.GetInt("ad_type");
		}

		if (PlayerPrefs.HasKey ("fbid")) {
			userID = PlayerPrefs.GetInt ("fbid").ToString ();
		}
	}

	public static string userID = "-1";

	public static void ShowAdvertisement()
	{
		Fiksu.SetClientID(userID);
		Fiksu.UploadRegistrationEvent(userID);
	}

}
