/*
 * Plays its own clip, then switches the referenced music player to the serialized state, logging
 * instead when no reference is set.
 */
using UnityEngine;

public class AudioPlayerSetMusicState : AudioPlayer {

	[SerializeField]
	AudioPlayerMusic audioPlayerMusic;
	
	[SerializeField]
	MusicState newMusicState;
	
	public override void Play ()
	{
		audio.Play ();
		
		if(audioPlayerMusic != null)
			audioPlayerMusic.SetMusicState(newMusicState);
		else
			Debug.Log ("NO MUSIC PLAYER REF ON: " + gameObject.name);
	}

}
