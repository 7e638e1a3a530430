/*
 * Default player: Play and Stop drive the attached AudioSource, Reset only logs, and subclasses
 * override these.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour {
	
	public virtual void Play ()
	{
		audio.Play ();
		
	}
	
	public virtual void Stop ()
	{
		audio.Stop ();
	}
	
	public virtual void Reset ()
	{
		Debug.Log ("AudioPlayer: Reset");
	}
}
