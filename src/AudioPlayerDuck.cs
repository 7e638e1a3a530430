/*
 * Plays its own clip, then has the referenced music player lower every track toward target over
 * smoothTimeDown, hold for duckingTime, and rise back over smoothTimeUp.
 */
using UnityEngine;

public class AudioPlayerDuck : AudioPlayer {
	
	[SerializeField]
	AudioPlayerMusic audioPlayerMusic;
	
	[SerializeField]
	float target;
	
	[SerializeField]
	float smoothTimeDown = 0.5f;

	[SerializeField]
	float duckingTime = 0.5f;

	[SerializeField]
	float smoothTimeUp = 3.0f;

	public override void Play ()
	{
		base.audio.Play ();
		
		if(audioPlayerMusic != null)
			audioPlayerMusic.Duck(smoothTimeDown, target, duckingTime, smoothTimeUp);
		else
			Debug.Log ("NO MUSIC PLAYER REF ON: " + gameObject.name);
	}

}
