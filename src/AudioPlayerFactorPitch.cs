/*
 * Plays the clip at pitch 2^fillFactor (0 gives 1, 1 gives 2), skipping calls made during the
 * first retriggerTimeThreshold seconds of a clip that is still playing.
 */
using UnityEngine;

public class AudioPlayerFactorPitch : AudioPlayer {
	
	[SerializeField]
	float retriggerTimeThreshold;
	
	public void Play (float fillFactor)
	{
		if(!audio.isPlaying || audio.time > retriggerTimeThreshold)
		{
			audio.pitch = Mathf.Pow (2, fillFactor); 
			
			audio.Play ();

		}
	}
}
