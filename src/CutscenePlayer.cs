/*
 * Plays a cutscene as a list of camera shots, one per Next, which runs on Start and on each Fire1
 * press. LoadCutscene loads a scene additively, at most once per name since the static list
 * persists, and pauses the game. Each shot's move coroutine is chosen by its CameraMoveType name
 * and ends in CameraMoveFinish. That re-enables skipping, shows the skip pointer after a second
 * and starts the shot's idle animation. EndCutscene unpauses, destroys the content, moves to map
 * node 0, runs the stored callback and starts a new game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Carries the target camera and move timing as the single argument of the move coroutines.
/// </summary>
public struct CameraMoveOption {
	public CutsceneCamera nextCamera;
	public float duration;
	public float delay;
	public bool ignoreInput;

	public CameraMoveOption(CutsceneCamera nextCamera, float duration, float delay, bool ignoreInput) {
		this.nextCamera = nextCamera;
		this.duration = duration;
		this.delay = delay;
		this.ignoreInput = ignoreInput;
	}
}

public class CutscenePlayer : MonoBehaviour 
{
	public CutsceneCamera[] cameras;
	public Camera cutscenecamera;
	
	/// <summary>
	/// Index of the next shot to start; the shot on screen is _nextCamera - 1.
	/// </summary>
	private int _nextCamera;
	private bool _movingCamera;
	/// <summary>
	/// False while a move with ignoreInput runs, and for good once EndCutscene has run.
	/// </summary>
	private bool _canSkip = true;
	
	public static bool isPlaying;
	
	private static List<string> playedCutscenes;
	
	private GameObject skipPointer;
	static EventDelegate callback=null;
	
	void Awake()
	{
		DisableAllCameras();
		
		skipPointer = GameObject.Find ("SkipPointer");
		HideSkip();
	}

	void Start () 
	{
		Next();
	}
	
	/// <summary>
	/// A name already played returns without loading. The callback is static, so a later load
	/// replaces it.
	/// </summary>
	public static void LoadCutscene(string name, EventDelegate callback = null){
		if (playedCutscenes == null)
			playedCutscenes = new List<string>();
		
		if (playedCutscenes.Contains(name))
			return;
		
		playedCutscenes.Add(name);
		
		Application.LoadLevelAdditive(name);
		CutscenePlayer.callback = callback;
		isPlaying = true;
		GameStateManager.Pause();
	}
	
	void ShowSkip(){
		if (skipPointer != null)
			skipPointer.SetActive(true);
	}
	
	void HideSkip(){
		CancelInvoke("ShowSkip");
		if (skipPointer != null)
			skipPointer.SetActive(false);
	}

	private void DisableAllCameras()
	{
		foreach(CutsceneCamera cam in cameras)
		{
			Destroy (cam.GetComponent<AudioListener>());
			cam.camera.enabled = false;
		}
	}

	void Update()
	{
		if (Input.GetButtonDown ("Fire1")) 
		{
			Next();
		}

		if (!_movingCamera && _nextCamera > 0) 
		{
			// Between moves, the cutscene camera follows the current marker's position, which the
			// marker's idle animation is moving.
			cutscenecamera.transform.position = cameras[_nextCamera-1].transform.position;
		}
	}

	public void Next()
	{
		// The sound plays and the skip pointer hides even when skipping is blocked.
		AudioSystem.PlayByKey("ccb_ui_GenericButtonPress");
		HideSkip();
		
		if (!_canSkip) return;
		
		// Stops any move still running on this player; the previous shot's idle animation is
		// stopped separately by Deactivate.
		StopAllCoroutines();

		if (_nextCamera >= cameras.Length) 
		{
			EndCutscene();
			return;
		}
		
		if (_nextCamera > 0) 
		{
			cameras[_nextCamera - 1].Deactivate();
		}
			
		_movingCamera = true;
		var cam = cameras[_nextCamera];
		StartCoroutine (cam.moveType.ToString(), cam.cameraMoveOptions);
			
		_nextCamera++;
	}
	
	public void EndCutscene()
	{
		isPlaying = false;
		GameStateManager.Unpause();
	
		_canSkip = false;
		Destroy(GameObject.Find("CutsceneContent"));
		MapManager.moveToMapNode(0, true, true);
		if (callback!=null) callback.Execute();
		Logic.mainLogic.NewGame();
	}

	void CameraMoveFinish(CameraMoveOption move)
	{
		// The skip pointer appears one second after a move ends, unless Next hides it first.
		Invoke ("ShowSkip", 1f);
		_canSkip = true;
		_movingCamera = false;
		
		move.nextCamera.Activate();
	}

	IEnumerator TeleportCamera(CameraMoveOption move)
	{
		// With ignoreInput set, Next does nothing until this move finishes.
		_canSkip = !move.ignoreInput;
		yield return new WaitForSeconds(move.delay);
		
		camera.transform.position = move.nextCamera.transform.position;
		camera.transform.rotation = move.nextCamera.transform.rotation;
		camera.fieldOfView = move.nextCamera.camera.fieldOfView;
		
		CameraMoveFinish(move);
	}

	IEnumerator LerpCamera(CameraMoveOption move)
	{
		_canSkip = !move.ignoreInput;
		yield return new WaitForSeconds(move.delay);
		// No movement happens here; after it finishes, Update moves the cutscene camera to the
		// marker's position only.
		CameraMoveFinish(move);
	}

	IEnumerator MoveCamera(CameraMoveOption move)
	{
		_canSkip = !move.ignoreInput;
		yield return new WaitForSeconds(move.delay);
		
		float t = 0;
		
		Vector3 startPos = camera.transform.position;
		Quaternion startRot = camera.transform.rotation;
		
		while (t < move.duration)
		{
			t += Time.deltaTime;
			// Field of view lerps from its current value, so it closes in faster than position and
			// rotation, which lerp from the start values. The final t/duration can pass 1, and
			// Lerp clamps it, so the move ends on the target.
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, move.nextCamera.camera.fieldOfView, t/move.duration);
			camera.transform.position = Vector3.Lerp(startPos, move.nextCamera.transform.position, t/move.duration);
			camera.transform.rotation = Quaternion.Lerp(startRot, move.nextCamera.transform.rotation, t/move.duration);
			
			yield return null;
		}
		
		CameraMoveFinish(move);
	}
}
