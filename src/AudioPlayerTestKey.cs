/*
 * Plays the assigned player, or this object's own player if none is set, whenever the configured
 * key is pressed.
 */
using UnityEngine;

public class AudioPlayerTestKey : MonoBehaviour {
	
	[SerializeField]
	KeyCode keyCode;
	
	[SerializeField]
	AudioPlayer audioPlayer;
	
	void Awake()
	{
		if(audioPlayer == null)
		{
			audioPlayer = GetComponent<AudioPlayer>();
		}
	}
	
	void Update()
	{
		if(Input.GetKeyDown(keyCode))
			audioPlayer.Play ();
	}
}
