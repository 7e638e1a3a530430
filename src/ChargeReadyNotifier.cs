/*
 * Hides the assigned UITexture and stops all coroutines when disabled.
 */
using Holoville.HOTween;
using UnityEngine;

public class ChargeReadyNotifier : MonoBehaviour {
	public UITexture uit;

	void OnDisable() {
		uit.enabled = false;
		StopAllCoroutines();
	}
}
