using UnityEngine;
using System.Collections;

public class CubeShake : MonoBehaviour {
	
	// static instance so it can be referenced directly from static referece
	private static CubeShake _instance;
	
	// default position from which to shake randomly from
	private Vector3 defaultPos;
	
	// create static instance of this object
	void Awake () {
		_instance = this;
		defaultPos = transform.localPosition;
	}
	
	/// <summary>
	/// Does nothing until an instance has run Awake; the most recent Awake wins if several exist.
	/// </summary>
	public static void Shake (float duration, float magnitude) {
		if (_instance != null)
			_instance.StartCoroutine (_instance.ShakeRoutine (duration, magnitude));
	}
	
	// shake internal logic
	private IEnumerator ShakeRoutine (float duration, float magnitude) {
		// Waits for the end of the current frame before moving, so the first offset is applied
		// after anything else positioned the object this frame.
		yield return new WaitForEndOfFrame();
		float timer = 0;
		while (timer < duration) {
			timer += Time.deltaTime;
			transform.localPosition = defaultPos + new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude));
			yield return null;
		}
		// Snap back to the position captured in Awake so repeated shakes never drift.
		transform.localPosition = defaultPos;
	}
}
