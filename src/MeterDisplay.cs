/*
 * Each frame, holds the Default Take animation still at percentage / 10 seconds and shows number
 * in the text mesh.
 */
using UnityEngine;

public class MeterDisplay : MonoBehaviour 
{
	public float percentage;
	public int number;
	public TextMesh displayText;

	void Start () 
	{
		displayText.text = "" + number;
	}
	
	// Update is called once per frame
	void Update () 
	{
		animation["Default Take"].enabled = true;
		animation["Default Take"].weight = 1;
		animation["Default Take"].speed = 0;
		animation["Default Take"].time = percentage / 10f;
		displayText.text = "" + number;
	}
}
