/*
 * Marks one cutscene shot: it tells CutscenePlayer how to move to this camera and which idle
 * animation to run once there. Activate starts a coroutine by the animation enum's name, so every
 * CameraAnimationType member must match a coroutine here. The animations offset the position
 * captured in Awake, and Deactivate stops them.
 */
using UnityEngine;
using System.Collections;

public class CutsceneCamera : MonoBehaviour 
{
	public enum CameraAnimationType
	{
		None,
		Pan,
		Circle,
		Shake
	}

	public enum CameraMoveType
	{
		TeleportCamera,
		LerpCamera,
		MoveCamera
	}

	public string dialogue = string.Empty;
	public CameraAnimationType animationType;
	public CameraMoveType moveType;
	public float moveDuration = .4f;
	public float moveDelay = 0f;
	public bool MoveIgnoreInput = true;

	/// <summary>
	/// Each read builds a fresh option that targets this camera.
	/// </summary>
	public CameraMoveOption cameraMoveOptions { 
		get {
			return new CameraMoveOption (this, moveDuration, moveDelay, MoveIgnoreInput);
		}
	}

	private Vector3 _basePosition;
	private float timer;


	void Awake()
	{
		_basePosition = transform.position;
	}

	public void Activate()
	{
		StartCoroutine (animationType.ToString ());
	}

	public void Deactivate()
	{
		StopAllCoroutines ();
	}

	IEnumerator None()
	{
		yield return null;
	}

	IEnumerator Pan()
	{
		float t = 0;
		while (true) 
		{
			t += Time.deltaTime;
			// Pan sways 0.2 units either side along x. Circle below moves on a 0.2-radius circle
			// in the x-z plane.
			transform.position = _basePosition + new Vector3(Mathf.Sin (t) * .2f, 0f, 0f);
			yield return null;
		}
	}

	IEnumerator Circle()
	{
		float t = 0;
		while (true) 
		{
			t += Time.deltaTime;
			transform.position = _basePosition + new Vector3(Mathf.Sin (t) * .2f, 0f, Mathf.Cos(t) * .2f);
			yield return null;
		}
	}

	IEnumerator Shake()
	{
		float t = 0;
		while (true) 
		{
			t += Time.deltaTime;
			// x bounces between 0 and 0.2 at ten times the time rate, and y between 0 and 0.03 at
			// thirty times.
			transform.position = _basePosition + new Vector3(Mathf.PingPong (t * 10f, .2f), Mathf.PingPong(t * 30f, .03f), 0f);
			yield return null;
		}
	}
}
