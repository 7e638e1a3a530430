using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionBlocker : MonoBehaviour
{
	public static ActionBlocker instance;	// singleton instance

	public GameObject blockerPrefab;        // reference to the blocker prefab
	private static GameObject blocker2; 			// the current blocker

	private void Awake ()
	{
		instance = this;

		DisableBlocker ();
	}

	public static void EnableBlocker ()
	{
		// instantiate the blocker
		if (blocker2 == null) {
			// Created once and reused. Needs an ActionBlocker's Awake to have set instance first.
			blocker2 = (GameObject)GameObject.Instantiate (instance.blockerPrefab);
		}

		// put the blocker just after the camera
		blocker2.transform.parent = Camera.main.transform;
		// One unit ahead of the main camera, so it sits in front of the scene.
		blocker2.transform.localPosition = new Vector3 (0, 0, 1);
		blocker2.gameObject.SetActive (true);
	}
	
	public static void DisableBlocker () {
		if (blocker2 != null) {
			blocker2.gameObject.SetActive (false);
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
