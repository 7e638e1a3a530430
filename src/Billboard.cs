/*
 * Copies the given camera's rotation onto this object every frame.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {
	public Camera faceTowards;
	
	void Update () {
		transform.rotation = faceTowards.transform.rotation;
	}
}
