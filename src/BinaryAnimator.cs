/*
 * Plays one of three special-piece animations by showing its object for one second while hiding
 * the portrait. PlayBinaryAnimation maps a type string to an object and then runs the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BinaryAnimator : MonoBehaviour {

	public GameObject chroma;
	public GameObject bomber;
	public GameObject wild;
	public UITexture portrait;

	public static BinaryAnimator instance;

	void Awake () {
		instance = this;
	}

	public void PlayBinaryAnimation(string type) {

		if(BinaryAnimator.instance!=null) {
			GameObject ani = bomber;
			switch(type) {
			case "blockpop":
				ani = bomber;
				break;
			case "wildcard":
				ani = wild;
				break;
			case "chromabomb":
				ani = chroma;
				break;
			// Unknown type strings fall back to the same bomber object as "blockpop".
			default:
				ani = bomber;
				break;
			}
				
			// Starting it on Logic.mainLogic ties the coroutine's lifetime to that object rather
			// than to this one.
			if(Logic.mainLogic!=null) {
				Logic.mainLogic.StartCoroutine(PlayAnimation(ani));
			} else {
				StartCoroutine(PlayAnimation(ani));
			}
		}

	}

	IEnumerator PlayAnimation(GameObject ani) {
		Animator[] children = ani.GetComponentsInChildren<Animator>();
		foreach (Animator anim in children) {
			anim.StopPlayback();
			anim.StartPlayback();
		}
		portrait.enabled = false;
		ani.SetActive(true);
		// The portrait stays hidden for this one second, then the animation object is hidden and
		// the portrait is shown again.
		yield return new WaitForSeconds(1.0f);
		ani.SetActive(false);
		portrait.enabled = true;
	}

}
