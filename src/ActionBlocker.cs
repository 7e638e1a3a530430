using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionBlocker : MonoBehaviour
{
	public static ActionBlocker instance;	// singleton instance

	public GameObject blockerPrefab;        // reference to the blocker prefab
	private static GameObject blocker; 			// the current blocker

	private void Awake ()
	{
		instance = this;

		DisableBlocker ();
	}

	public static void EnableBlocker ()
	{
		// instantiate the blocker
		if (blocker == null) {
			// Created once and reused. Needs an ActionBlocker's Awake to have set instance first.
			blocker = (GameObject)GameObject.Instantiate (instance.blockerPrefab);
		}

		// put the blocker just after the camera
		blocker.transform.parent = Camera.main.transform;
		// One unit ahead of the main camera, so it sits in front of the scene.
		blocker.transform.localPosition = new Vector3 (0, 0, 1);
		blocker.gameObject.SetActive (true);
	}
	
	public static void DisableBlocker () {
		if (blocker != null) {
			blocker.gameObject.SetActive (false);
		}
	}


	/// <summary>
	/// A coroutine, so it does nothing unless run through StartCoroutine.
	/// </summary>
	public static IEnumerator DisableBlockerDelay (float delay, bool unpause)
	{
		// wait a moment so that things can finish
		yield return new WaitForSeconds (delay);
		DisableBlocker ();

		if (unpause) {
			GameStateManager.Unpause ();

		}
	}
}
