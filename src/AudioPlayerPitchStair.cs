/*
 * Each Play raises pitch one step along a table of semitone offsets, and a one-second timer,
 * restarted on every Play, drops back to the bottom once calls stop.
 */
using UnityEngine;
using System.Collections;

public class AudioPlayerPitchStair : AudioPlayer {

	int currentStair = 0;
	int[] scale = { 0, 2, 4, 7, 9, 12, 14, 16, 19, 21, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24 };
	float resetTime = 1.0f;

	public override void Play ()
	{
		// Step 3 is offset 7, giving pitch 2^(7/12) ≈ 1.50; steps 10 to 20 stay at 24 (two
		// octaves), and the modulo wraps to 0 after 21 steps.
		audio.pitch = Mathf.Pow (2, scale [currentStair % scale.Length] / 12.0f);
		++currentStair;
		audio.Play ();

		StopAllCoroutines ();
		
		StartCoroutine( TimedResetOfStair());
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
