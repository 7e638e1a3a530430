/*
 * Moves the object round an ellipse in the horizontal plane, centred on its start position, and
 * turns it to face that centre each frame. Speed is in radians per second, so the default of 100
 * is about 16 turns a second.
 */
using UnityEngine;

public class OrbitMovement : MonoBehaviour {

	//http://forum.unity3d.com/threads/75699-Moving-Objects-in-an-ellipse-path
	public float speed = 100f;
	public float ellispeFirstRadius=1;
	public float ellipseSecondRadius=1;
	public float ellipseFocus;
	public float horizontalAngle;
	public float verticalAngle;
		
	private Vector3 originalPosition;
	
	// Use this for initialization
	void Start () {
		originalPosition=transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		
		transform.position=originalPosition+new Vector3(ellispeFirstRadius*Mathf.Cos(Time.time*speed),0,ellipseSecondRadius*Mathf.Sin(Time.time*speed));
		transform.LookAt(originalPosition);
			
	}
}
