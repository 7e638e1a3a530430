/*
 * Replays its clip at a random pitch from 0.8 to 1.2 whenever the pointer has moved 20 pixels
 * vertically since the last play.
 */
using UnityEngine;

public class AudioTestScrollList : MonoBehaviour {
	
	float lastY = 0;
	float threshold = 20;
	
	void Update()
	{
		if(Mathf.Abs(lastY - Input.mousePosition.y) >= threshold)
		{
			lastY = Input.mousePosition.y;
			audio.pitch = Random.Range (0.8f, 1.2f);
			audio.Play();
		}
	}
}
