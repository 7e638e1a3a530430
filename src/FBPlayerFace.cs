/*
 * Shows a profile picture on the attached UITexture, downloaded from a Facebook Graph picture URL
 * or from a given URL, and cached in a static dictionary shared by all instances and keyed by id
 * or URL. OnEnable, forceID and forceURL use a cached texture when one exists and otherwise start
 * a download coroutine, which fills the cache on success.
 */
using UnityEngine;
using System.Collections;

public class FBPlayerFace : MonoBehaviour {

	static System.Collections.Generic.Dictionary<string, Texture> faceBank;
	[HideInInspector]
	public string forceFBID = null;
	private string shownFBID;
	
	public void OnEnable() {
		// With no forced id, the local player's Facebook id is shown.
		string myId = forceFBID!=null ? forceFBID:SocialManager.FacebookIdentifier();
		if (faceBank == null)
			faceBank = new System.Collections.Generic.Dictionary<string, Texture>();

		if (faceBank.ContainsKey(myId))
		{
			GetComponent<UITexture>().mainTexture = faceBank[myId];
		} else
		{
			StartCoroutine(UpdateFromID(myId));
		}
	}
	
	public void forceURL(string url) {
		if (faceBank.ContainsKey(url))
		{
			GetComponent<UITexture>().mainTexture = faceBank[url];
		} else
		{
			if (!gameObject.activeInHierarchy)
				return;
			StartCoroutine_Auto(UpdateFromURL(url));
		}
	}
	
	public void forceID(string fbid) {		
		if (faceBank.ContainsKey(fbid))
		{
			GetComponent<UITexture>().mainTexture = faceBank[fbid];
		} else
		{
			// Stored even while inactive, so the next OnEnable loads this id.
			forceFBID = fbid;
			if (!gameObject.activeInHierarchy)
				return;
			StartCoroutine_Auto(UpdateFromID(fbid));
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (forceFBID != null)
			return;

	}

	public IEnumerator UpdateFromURL(string url) {
		if (faceBank.ContainsKey(url))
		{
			GetComponent<UITexture>().mainTexture = faceBank[url];
			yield break;
		}

		WWW www = new WWW(url);
		yield return www;
		shownFBID = url;
		if (string.IsNullOrEmpty(www.error))
		{
			if (faceBank.ContainsKey(url))
			{
				GetComponent<UITexture>().mainTexture = faceBank[url];
			} else
			{
				GetComponent<UITexture>().mainTexture = www.texture;
				faceBank.Add (url, www.texture);
			}
		}
	}

	public IEnumerator UpdateFromID (string fbid) {
		// A forced id replaces the argument, so once set, every load uses forceFBID.
		if (forceFBID != null)
		{
			fbid = forceFBID;
		}

		if (fbid == null)
			yield break;
		if (fbid == string.Empty)
			yield break;

		if (faceBank.ContainsKey(fbid))
		{
			GetComponent<UITexture>().mainTexture = faceBank[fbid];
			yield break;
		}

		// These two values show the local player's picture; ids containing "-" get a fixed
		// placeholder image, which is still cached under the id.
		if (fbid == "paid"|| fbid == "waited")
			fbid = SocialManager.FacebookIdentifier();

		string url = "https://graph.facebook.com/" + fbid + "/picture";
		if (fbid.Contains ("-"))
			url = "http://api.game-server.example/art/noface.png";
		
		WWW www = new WWW(url);
		yield return www;
		shownFBID = fbid;
		
		if (string.IsNullOrEmpty(www.error))
		{			
			// Checked again because another coroutine may have cached this key during the
			// download, and Dictionary.Add throws on a duplicate key.
			if (faceBank.ContainsKey(fbid))
			{
				GetComponent<UITexture>().mainTexture = faceBank[fbid];
			} else
			{
				GetComponent<UITexture>().mainTexture = www.texture;
				faceBank.Add (fbid, www.texture);
			}
		}
	}
}
