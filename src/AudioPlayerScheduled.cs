/*
 * Schedules playback delay seconds ahead on the audio DSP clock instead of starting at once.
 */
using UnityEngine;

public class AudioPlayerScheduled : AudioPlayer {
	
	[SerializeField]
	float delay;
	
	public override void Play ()
	{
		audio.PlayScheduled(AudioSettings.dspTime + delay);
	}
}
