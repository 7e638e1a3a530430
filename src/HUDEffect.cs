/*
 * Plays a timed effect: each frame samples the size, opacity and rotation curves at elapsed time
 * over duration, and, with destroy set, removes the object afterward.
 */
using UnityEngine;

public class HUDEffect : MonoBehaviour {
	
	public float duration = 1;
	public AnimationCurve size, opacity, rotation;
	public bool destroy;
	
	private float time;
	
	void Start () {
	
	}
	
	void Update () {
		// Time grows before sampling, so duration 1, time 0.98 and delta 0.05 sample the curves at
		// 1.03.
		if (time < duration) {
			time += Time.deltaTime;
			
			if(size != null)
			{
				transform.localScale = Vector3.one * size.Evaluate(time/duration);
			}
			
			if(opacity != null)
			{
				// Opacity
				string tintColorName = string.Empty;
				// Later matches overwrite earlier ones, so _HueShift beats _Tint, which beats
				// _Color; only that color's alpha changes.
				if(renderer.material.HasProperty("_Color")) {
					tintColorName = "_Color";
				}

				if(renderer.material.HasProperty("_Tint")) {
					tintColorName = "_Tint";
				}
				
				if(renderer.material.HasProperty("_HueShift")) {
					tintColorName = "_HueShift";
				}
				
				if(string.IsNullOrEmpty(tintColorName))
				{
					Debug.LogWarning("The material " + renderer.material + " doesn´t have tinting color");
				}
				else
				{
					Color tint = renderer.material.GetColor(tintColorName);
					tint.a = opacity.Evaluate(time/duration);
					renderer.material.SetColor(tintColorName, tint);
				}
				
			}
			
			if(rotation != null)
			{
				Vector3 tempAngles = transform.eulerAngles;
				tempAngles.z = rotation.Evaluate(time/duration);
				transform.eulerAngles = tempAngles;
			}
			
			
		} else if (destroy) {
			Destroy(gameObject);
		}
	}
}
