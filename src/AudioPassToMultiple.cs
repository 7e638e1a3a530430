/*
 * Forwards each Play, Stop and Reset call to every player in the serialized audioPlayers array, in
 * array order, so one trigger drives several sounds.
 */
using UnityEngine;

public class AudioPassToMultiple : AudioPlayer {
	
	[SerializeField]
	AudioPlayer[] audioPlayers;
	
	public override void Play ()
	{
		foreach(AudioPlayer audioPlayer in audioPlayers)
		{
			audioPlayer.Play ();
		}
	}
	
	public override void Stop ()
	{
		foreach(AudioPlayer audioPlayer in audioPlayers)
		{
			audioPlayer.Stop ();
		}
	}
	
	public override void Reset ()
	{
		foreach(AudioPlayer audioPlayer in audioPlayers)
		{
			audioPlayer.Reset ();
		}
	}
}
