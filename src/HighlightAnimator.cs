/*
 * Loops shader parameters on a material: each LateUpdate wraps currentTime into duration,
 * evaluates the three curves and writes _OffsetX, _OffsetY and _Color.
 */
using Holoville.HOTween;
using UnityEngine;


public class HighlightAnimator : MonoBehaviour {
	private Material mat;
	private UITexture uit;
	public float duration = 0;
	public float fromX;
	public float toX;
	public AnimationCurve curveX;
	public float fromY;
	public float toY;
	public AnimationCurve curveY;
	public Color fromColor;
	public Color toColor;
	public AnimationCurve curveColor;
	public float currentTime = 0;
	public bool cloneMaterial = false;
	void Start() {
		if (mat == null && renderer != null) {
			mat = renderer.material;
		}
		if (uit == null) {
			uit = GetComponent<UITexture>();
			// With cloneMaterial set, the UITexture gets its own material copy, so the changes
			// stay off other widgets sharing the original.
			if (cloneMaterial && uit != null && uit.material != null) {
				Material newMat = new Material(uit.material);
				newMat.CopyPropertiesFromMaterial(uit.material);
				mat = newMat;
				uit.material = newMat;
			}
		}
	}
	void LateUpdate()  {
		// A zero duration disables the animation and avoids modulo and division by zero.
		if (duration == 0) {
			return;
		}
		if (uit != null && uit.drawCall != null) {
			// When the UITexture has a draw call, its dynamic material replaces mat every frame.
			mat = uit.drawCall.dynamicMaterial;
		}
		if (mat == null) {
			return;
		}
		currentTime+=Time.deltaTime;
		currentTime%=duration;
		float t = currentTime/duration;
		mat.SetFloat("_OffsetX", Mathf.Lerp(fromX, toX, curveX.Evaluate(t)));
		mat.SetFloat("_OffsetY", Mathf.Lerp(fromY, toY, curveY.Evaluate(t)));
		mat.SetColor("_Color", Color.Lerp(fromColor, toColor, curveColor.Evaluate(t)));
	}
}
