/*
 * One music track whose output volume multiplies two layers: unscaledVolume, moved by the Fader
 * coroutine for fade-ins and fade-outs, and a SmoothDampFloat ducking factor that Duck lowers and
 * ReturnFromDucking restores to 1 after duckingTime. Update combines the two every frame.
 * SmoothDampFloat wraps Mathf.SmoothDamp and keeps the velocity between calls.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : MonoBehaviour {
	
	[SerializeField]
	float volume;
	
	[SerializeField]
	float othersFadeOutTime;

	[SerializeField]
	float fadeInTime;
	
	[SerializeField]
	AudioSource audioSource;
	
	float counter;
	float startFade;
	float targetVolume;
	float fadeSpeed;
	
	SmoothDampFloat smoothedVolume;
	
	float duckingTime;
	float volumeSmoothTimeUp;

	float unscaledVolume;

	void Awake()
	{
		smoothedVolume = new SmoothDampFloat(1.0f, 0.0f);
	}

	void Update()
	{
		if(smoothedVolume == null)
			return;
		
		smoothedVolume.Update ();
		
		audioSource.volume = smoothedVolume.Value * unscaledVolume;
	}

	public void Duck(float smoothTimeDown, float target, float duckingTime, float smoothTimeUp)
	{
		// Stopping the pending restore first lets a new duck restart the hold instead of being cut
		// short by an earlier timer.
		StopCoroutine("ReturnFromDucking");
		
		smoothedVolume.SmoothTime = smoothTimeDown;
		smoothedVolume.Target = target;
		
		this.duckingTime = duckingTime;
		volumeSmoothTimeUp = smoothTimeUp;
		
		StartCoroutine ("ReturnFromDucking");
	}
	
	IEnumerator ReturnFromDucking()
	{
		yield return new WaitForSeconds(duckingTime);
		
		smoothedVolume.SmoothTime = volumeSmoothTimeUp;
		smoothedVolume.Target = 1.0f;
	}
	
	public void Play(int timeSamples)
	{
		// StopCoroutine by name only stops coroutines started by name, which is how StartFader
		// starts Fader.
		StopCoroutine("Fader");
		audioSource.Play ();
		
		// Setting timeSamples after Play continues from the previous track's position, keeping
		// switched tracks in step.
		audioSource.timeSamples = timeSamples;
		
		// skip fader when leave fadeInTime 0.0f
		if(fadeInTime == 0.0f)
			unscaledVolume = volume;
		else
			StartFader(volume, fadeInTime);
		
	}
	
	public void Stop(float fadeOutTime)
	{
		StopCoroutine("Fader");
		
		StartFader(0.0f, fadeOutTime);
	}
	
	public int GetAudioTimeSamples()
	{
		return audioSource.timeSamples;
	}
	
	public float GetOthersFadeOutTime()
	{
		return othersFadeOutTime;
	}
	
	public float GetVolume()
	{
		return unscaledVolume;
	}

	void StartFader(float targetVolume, float fadeTime)
	{
		this.targetVolume = targetVolume;
		fadeSpeed = 1 / fadeTime;
		StartCoroutine("Fader");
	}



	IEnumerator Fader()
	{
		counter = 0.0f;
		startFade = unscaledVolume;
		
		// Example: fadeTime 2 gives fadeSpeed 0.5, so at 60 fps counter gains about 0.0083 per
		// frame and the fade lasts about 2 seconds; the exact target is set after the loop.
		while(counter < 1.0f)
		{
			unscaledVolume = Mathf.Lerp(startFade, targetVolume, counter);
			counter += Time.deltaTime * fadeSpeed; 
			
			yield return 0;
		}
		
		unscaledVolume = targetVolume;
		
		// Only a fade to zero stops the source, so fade-ins leave it playing.
		if(targetVolume == 0)
			audioSource.Stop ();
	}
}

public class SmoothDampFloat
{
	float smoothTime;
	float value;
	float valueSpeed;
	
	float target;
	
	public SmoothDampFloat(float value, float smoothTime)
	{
		this.smoothTime = smoothTime;
		this.value = value;
		
		target = value;
	}
	
	public float Target
	{
		get { return target; }
		set { target = value; }
	}
	
	public float SmoothTime
	{
		get { return smoothTime; }
		set { smoothTime = value; }
	}
	
	public float Value
	{
		get { return value; }
		set { this.value = value; }
	}
	
	public void Update()
	{
		value = Mathf.SmoothDamp(value, target, ref valueSpeed, smoothTime);
	}
	
}
