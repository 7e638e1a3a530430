/*
 * Plain data record for one inbox mail: its headline, sender id, what it carries and its UI
 * object.
 */
using UnityEngine;

public class Mail {

	public string headline;
	public string senderId;
	public GameCurrency contains;

	public GameObject mailEntry;

	void Start () {
		
	}
	
	void Update () {
	
	}
}
