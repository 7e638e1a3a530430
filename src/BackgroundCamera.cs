/*
 * Its only member, the level-loaded handler, is empty.
 */
using UnityEngine;

public class BackgroundCamera : MonoBehaviour {

	void OnLevelWasLoaded(int level) {
	}
}
