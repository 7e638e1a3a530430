/*
 * Plays with pitch and volume jittered around the values captured in Awake.
 */
using UnityEngine;

public class AudioPlayerRand : AudioPlayer {
	
	float initialPitch;
	float initialVolume;
	
	[SerializeField]
	float pitchRandomization = 0.1f;
	
	[SerializeField]
	float volumeRandomization = 0.1f;
	
	void Awake()
	{
		initialPitch = audio.pitch;
		initialVolume = audio.volume;
	}
	
	public override void Play ()
	{
		// Pitch varies in octaves: with 0.1 it is multiplied by between 2^-0.1 ≈ 0.93 and 2^0.1 ≈
		// 1.07, while volume varies additively.
		audio.pitch = Mathf.Pow (2, 
			Mathf.Log (initialPitch, 2) + Mathf.Lerp(-pitchRandomization, pitchRandomization, Random.value) );
		audio.volume = initialVolume + Random.Range(-volumeRandomization, volumeRandomization);
		audio.Play ();
	}
}
