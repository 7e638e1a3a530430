/*
 * Cycles Play through a pool of AudioSources so that overlapping triggers sound together instead
 * of restarting one source; Awake builds the pool and Play steps through it.
 */
using UnityEngine;

public class AudioPlayerMulti : AudioPlayer {
	
	AudioSource[] audioSources;
	int currentAudioSource;
	
	[SerializeField]
	int numberOfAudioSources = 4;
	
	void Awake()
	{
		audioSources = new AudioSource[numberOfAudioSources];

		for(int i = 0; i < numberOfAudioSources; ++i)
		{
			if(i == 0)
			{
				// Slot 0 reuses the existing source; the added ones copy only its clip and volume,
				// not its pitch or other settings.
				audioSources[i] = audio;
			}
			else
			{
				audioSources[i] = gameObject.AddComponent<AudioSource>();
				audioSources[i].clip = audio.clip;
				audioSources[i].volume = audio.volume;
			}
		}
	}
	
	public override void Play ()
	{
		audioSources[currentAudioSource].Play ();
		
		// With 4 sources the index runs 0, 1, 2, 3, 0, so the fifth Play restarts the first
		// source.
		currentAudioSource = (currentAudioSource + 1) % numberOfAudioSources;
	}
}
