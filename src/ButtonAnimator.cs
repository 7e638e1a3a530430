/*
 * StartBounce plays the default clip of the legacy Animation component on this object.
 */
using UnityEngine;

public class ButtonAnimator : MonoBehaviour {
	UITexture textComp;
	public float delay;
	public float offset;
	public float speed;
	public float relativeX;
	public float relativeY;
	bool ready=false;
	void Awake () {
	}
	void OnEnable(){
	}
	private int width;
	private int height;
	
	
	void StartBounce(){
		animation.Play();
	}
}
