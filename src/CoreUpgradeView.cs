/*
 * Exposes two public methods whose bodies are empty, so calling them does nothing.
 */
using UnityEngine;

public class CoreUpgradeView : MonoBehaviour {
	public void closeView(){
	}
	
	public void UpgradeBonusPoints(){
	}
}
