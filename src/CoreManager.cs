/*
 * Hands out the most recently started CoreManager through a static accessor, which returns null
 * until any Start runs.
 */
using UnityEngine;

using ByteArrayExtensionMethods;


public class CoreManager : MonoBehaviour {
	private static CoreManager mainCore = null;
    
	public CoreManager () {
	}
	
	public static CoreManager playerCore () {
		return mainCore;
	}
	
	void Start () {
		mainCore = this;
	}
}
