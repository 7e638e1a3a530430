/*
 * Debug GUI that draws Play, Stop and Reset buttons for the AudioPlayer on the same object,
 * labelled with that object's clip name.
 */
using UnityEngine;

public class AudioTestButton : MonoBehaviour {
	
	AudioPlayer audioPlayer;
	
	static int testButtonCounter = 0;
	int testButtonPlayerID;
	
	[SerializeField]
	bool playButton = true;
	
	[SerializeField]
	bool stopButton = false;
	
	[SerializeField]
	bool resetButton = false;
	
	void Start()
	{
		// The static counter gives each instance its own row: the third one started gets ID 2, so
		// its buttons sit at y = 40, with columns at x 0, 200 and 400.
		testButtonPlayerID = testButtonCounter++;
		audioPlayer = GetComponent<AudioPlayer>();
	}
	
	void OnGUI()
	{
		if(playButton && GUI.Button (new Rect(0, 20 * testButtonPlayerID , 200, 20), "Play " + audio.clip.name ) )
		{
			audioPlayer.Play ();
		}
		if(stopButton && GUI.Button (new Rect(200, 20 * testButtonPlayerID , 200, 20), "Stop " + audio.clip.name ) )
		{
			audioPlayer.Stop ();
		}
		if(resetButton && GUI.Button (new Rect(400, 20 * testButtonPlayerID , 200, 20), "Reset " + audio.clip.name ) )
		{
			audioPlayer.Reset ();
		}
	}
	
	
}
