/*
 * Pulses the material's _Val between 1.0 and 2.0 over level time.
 */
using UnityEngine;

public class CubeGlow : MonoBehaviour {
	void Start () {	    
	}
	void Update () {
		renderer.material.SetFloat( "_Val", 1.5f + Mathf.Sin( Time.timeSinceLevelLoad * 5)/2.0f);
	}
}
