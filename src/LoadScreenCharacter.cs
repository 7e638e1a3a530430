/*
 * Shows a load-screen character texture whose name is cached in PlayerPrefs, hiding the default
 * object. Start waits for the map preload, then finds the "CharacterOnLoad" entry in the misc
 * data, stores its URI for the next launch and starts the texture download.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class LoadScreenCharacter : MonoBehaviour {
	void Awake () {
		if(PlayerPrefs.HasKey("CharacterOnLoad")) {
			string characterToLoad = PlayerPrefs.GetString("CharacterOnLoad");
			CDNManager.installTexture(GetComponent<UITexture>(), characterToLoad, "launch");
			if(defaultAtomsObj != null)
				defaultAtomsObj.SetActive(false);
		}
	}

	public GameObject defaultAtomsObj;

	IEnumerator Start () {
		string characterName = null;
		
		while(!PreloadManager.mapLoaded) {
			yield return null;
		}
		foreach(JSONNode entry in PreloadManager.miscData["data"].AsArray) {
			// ToString keeps JSON string quotes, so they are stripped before the name is compared.
			string entryName = entry["name"].ToString().Replace("\"", string.Empty);
			string entryValue = entry["_URI"].ToString().Replace("\"", string.Empty);
			if(entryName == "CharacterOnLoad") {
				characterName = entryValue;
				PlayerPrefs.SetString("CharacterOnLoad", entryValue);
				CDNManager.instance.StartCoroutine(CDNManager.instance.loadTexture(characterName, "launch"));
				break;
			}
		}
	}
}
