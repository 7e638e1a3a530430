/*
 * Points sound whose pitch climbs with each accepted Play in three segments of decreasing slope;
 * retriggers within retriggerTimeThreshold of a playing clip are ignored, and resetTime seconds
 * without an accepted Play restart the climb.
 */
using UnityEngine;
using System.Collections;

public class AudioPlayerPoints : AudioPlayer {
	
	int currentStair;
	
	[SerializeField]
	float retriggerTimeThreshold;
	
	[SerializeField]
	float resetTime;
	
	public override void Play ()
	{
		if(!audio.isPlaying || audio.time > retriggerTimeThreshold)
		{
			// level 1
			if(currentStair < 12)
			{
				audio.pitch = Mathf.Pow (2, (currentStair) / 12.0f);
			}
			// level 2
			else if(currentStair < 36)
			{
				// The segments join without a jump: stair 12 gives exponent 1.0 in both level 1
				// and level 2, and stair 36 gives 2.0 in level 2 and 0.375 + 1.625 = 2.0 in level
				// 3.
				audio.pitch = Mathf.Pow (2, (currentStair) / 24.0f + 0.5f);
			}
			// level 3
			else
			{
				audio.pitch = Mathf.Pow (2, (currentStair) / 96.0f + 1.625f);
			}
			
			audio.Play ();
	
			++currentStair;
	
			StopAllCoroutines ();
			
			StartCoroutine( TimedResetOfStair());
		}
	}
	
	IEnumerator TimedResetOfStair()
	{
		yield return new WaitForSeconds(resetTime);
		Reset ();
	}
	
	public override void Reset ()
	{
		currentStair = 0;
	}
}
