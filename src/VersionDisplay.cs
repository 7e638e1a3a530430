/*
 * Puts PreloadScene's bundleVersion into this object's UILabel, if present.
 */
using UnityEngine;

public class VersionDisplay : MonoBehaviour {
	private void Start() {
		UILabel label = gameObject.GetComponent<UILabel>();
		if (label != null) {
			label.text = PreloadScene.instance.bundleVersion;
		}
	}
}
