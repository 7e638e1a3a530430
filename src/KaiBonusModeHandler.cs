/*
 * Shows or hides two groups of bonus-mode scene objects behind a static on/off flag. The HUD group
 * fades: objects are activated and faded in, or faded out and then deactivated by a coroutine
 * after the tween's duration. The other group just has its active state set. Awake must run first,
 * because both public methods return at once while `instance` is null. Switching from on to off
 * through SetKaiBonusMode also plays an ice-break effect and ends the power of the third hired
 * slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KaiBonusModeHandler : MonoBehaviour {

	public static KaiBonusModeHandler instance;
	/// <summary>
	/// Starts true, but Awake toggles it once, so the mode begins off and any active HUD objects
	/// fade out.
	/// </summary>
	public static bool isOn = true;
	public List<GameObject> hudBonusObjects;
	public List<GameObject> cryptoBonusObjects;
	public GameObject iceCube;
	public static GameObject iceCubeStatic;

	void Awake(){
		instance = this;
		ToggleKaiBonusMode();
		iceCubeStatic = iceCube;
	}

	public static void ToggleKaiBonusMode() {
		if (instance == null) return;

		isOn = !isOn;

		foreach (GameObject hudBonusObject in instance.hudBonusObjects){
			TweenAlpha tween = hudBonusObject.GetComponent<TweenAlpha>();
			// HUD objects without a TweenAlpha are left untouched, neither shown nor hidden.
			if (tween != null){
				if (isOn){
					// A fade-out still waiting to hide the object must not hide it now.
					instance.StopAllCoroutines();
					hudBonusObject.SetActive(isOn);
					tween.PlayForward();
				} else {
					if (hudBonusObject.activeInHierarchy) {
						tween.PlayReverse();
						instance.StartCoroutine(DisableObject (hudBonusObject, tween.duration));
					}
				}
			}
		}

		foreach (GameObject cryptoBonusObject in instance.cryptoBonusObjects){
			if (cryptoBonusObject != null){
				cryptoBonusObject.SetActive(isOn);
			}
		}
	}

	public static void SetKaiBonusMode(bool newState) {
		if (instance == null) return;
		if (!newState){
			// The ice break and the power end run only on a real on-to-off change; calling with
			// false while already off skips both.
			if (isOn){
				IceBreak();
				// The length check keeps index 2 inside the array.
				if (TalbeniaHandler.talbeniaSlotHired.Length >= 3){
					if (TalbeniaHandler.talbeniaSlotHired[2] != null){
						TalbeniaHandler.talbeniaSlotHired[2].powerActivationOver();
					}
				}
			}
		}

		isOn = newState;


		foreach (GameObject hudBonusObject in instance.hudBonusObjects){
			TweenAlpha tween = hudBonusObject.GetComponent<TweenAlpha>();

			if (tween != null){
				if (isOn){
					// This stops every pending DisableObject started by this component, not only
					// the one for this object.
					instance.StopAllCoroutines();
					hudBonusObject.SetActive(true);
					tween.PlayForward();
				} else {
					if (hudBonusObject.activeInHierarchy) {
						tween.PlayReverse();
						instance.StartCoroutine(DisableObject (hudBonusObject, tween.duration));
					}
				}
			}
		}

		foreach (GameObject cryptoBonusObject in instance.cryptoBonusObjects){
			if (cryptoBonusObject != null){
				cryptoBonusObject.SetActive(isOn);
			}
		}
	}

	static void IceBreak () {
		GameObject iceBreak = CFX_SpawnSystem.GetNextObject(ParticleEffectManager.iceBreakEffectStatic, true);
		iceBreak.transform.position = iceCubeStatic.transform.position;
		iceBreak.particleSystem.Play();
	}

	/// <summary>
	/// The delay equals the tween's duration, so the object is deactivated once the reverse fade
	/// has had time to finish.
	/// </summary>
	public static IEnumerator DisableObject(GameObject go, float delay){
		yield return new WaitForSeconds (delay);
		go.SetActive (false);
	}
}
