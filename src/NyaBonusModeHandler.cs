/*
 * Switches the global bonus mode. It flips the primer highlight flag, redraws every inner cube
 * renderer, and fades the _BonusAlpha value of every bank material over one second, copying each
 * step into bonusValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NyaBonusModeHandler : MonoBehaviour {
	public static string bonusString = "_NYABonusMode";
	public static bool isActive;
    public static float bonusValue = 0;

    public static void SetBonusMode(bool state) {
		// Returns early when the state is unchanged, so repeated calls start no new fade.
		if (isActive == state)
			return;

		CubeFXRenderer.primerHighlight=state;
		isActive = state;
		
		// change cube renderer
		if(CubeManager.currentCubes!=null)
			foreach (Cube c in CubeManager.currentCubes) {
				if(c!=null && c.innerCubeRenderer!=null)
					c.innerCubeRenderer.UpdateGraphics(true);
			}
		
		// change texturebank mats
		if(state == true) {
            Logic.mainLogic.StartCoroutine(FadeBonusMode(1f, 0, 1f));
		}else{
            Logic.mainLogic.StartCoroutine(FadeBonusMode(1f, 1f, 0));
		}
	}

	public static IEnumerator FadeBonusMode (float time, float from, float to) {
		// Progress starts one frame in and the loop stops before reaching time, so the final value
		// is set after the loop. With time 1 and 0.25 s frames, the alpha goes 0, 0.25, 0.5, 0.75,
		// then 1.
		float progress = Time.deltaTime;
		float currentValue = from;

        bonusValue = currentValue;

		foreach (KeyValuePair<string, Material> mat in CubeFXRenderer.textureBank) {
			mat.Value.SetFloat("_BonusAlpha", from);
		}

		while (time > progress) {
			currentValue = Mathf.Lerp(from, to, progress/time);

            bonusValue = currentValue;

			foreach (KeyValuePair<string, Material> mat in CubeFXRenderer.textureBank) {
				mat.Value.SetFloat("_BonusAlpha", currentValue);
			}

			progress += Time.deltaTime;
			yield return true;
		}

		foreach (KeyValuePair<string, Material> mat in CubeFXRenderer.textureBank) {
			mat.Value.SetFloat("_BonusAlpha", to);
		}

        bonusValue = to;
	}
}
