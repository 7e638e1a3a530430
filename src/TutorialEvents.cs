/*
 * Runs tutorial actions by name and carries out the effects each action needs on the camera, the
 * cube rotator, the game timer and cube highlighting. PlayEvent either shows a short message or
 * calls a method of this component by name through Unity's Invoke. The component is a singleton
 * that creates itself on first access. The clickOnly and rotateOnly flags pair each Add call on
 * the rotator with at most one matching Remove call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;

public class TutorialEvents : MonoBehaviour{
	/// <summary>
	/// Cleared in OnDestroy, so the next access to Instance builds a fresh GameObject with a new
	/// component.
	/// </summary>
	private static TutorialEvents _instance;

	private GameObject darkBG;
	/// <summary>
	/// Set while the rotator holds a click-only restriction from this component, so repeated
	/// Allow/Undo events call AddClickOnly and RemoveClickOnly at most once each in turn.
	/// </summary>
	bool clickOnly = false;
	bool rotateOnly = false;

	public static TutorialEvents Instance {
		get {
			if(_instance == null) {
				var gameObject = new GameObject("TutorialEvents");
				_instance = gameObject.AddComponent<TutorialEvents>();
			}

			return _instance;
		}
	}

	void Start () {
	
	}

	void OnDestroy() {
		_instance = null;
	}

	/// <summary>
	/// A string with '|' is "text|number": "Hello|3" calls ShowMessage("Hello", 3), and a
	/// non-numeric second part makes int.Parse throw. Any other string must exactly match a method
	/// name on this component, because Invoke looks the method up by name.
	/// </summary>
	public static void PlayEvent(string tutorialEvent) {
		if(tutorialEvent.Split('|').Length > 1) {
			MiniMessage.ShowMessage(tutorialEvent.Split('|')[0], int.Parse(tutorialEvent.Split('|')[1]));
		} else {
			Instance.Invoke(tutorialEvent, 0);
		}
	}

	// The following functions are invoked in response to a tutorial event

	public void ShowDarkBackground() {
		darkBG = (GameObject)Instantiate(Resources.Load("DarkBackground"));

		// Meet our main man
		Camera camera = Camera.main;

		// Generate and set position using the camera
		darkBG.transform.position = camera.transform.position + (camera.transform.forward * 6);
		darkBG.transform.rotation = camera.transform.rotation;

		// Parenting keeps the background fixed six units in front of the camera as the camera
		// moves.
		darkBG.transform.parent = camera.transform;

		// Sized from the orthographic view so it covers the screen: aspect 1.5 and size 5 give a
		// scale of (30, 20, 4).
		darkBG.transform.localScale = new Vector3(camera.aspect * camera.orthographicSize, camera.orthographicSize, 1) * 4;
	}

	void ClearDarkBackground() {
		if(darkBG != null) {
			Destroy(darkBG);
			darkBG = null;
		}

	}


	void ShowArrow() {
		HideHint();
		TutorialManager.mainManager.ShowHint("TutorialArrow");
	}
	
	void ShowPointer() {
		HideHint();
	}

	void TapComboTutPointer() {
		HideHint();	
		TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", Vector2.one*400f);
	}

	void ShowCharacterPointer() {
		HideHint();	
		TutorialManager.mainManager.ShowHint("TutorialCharacterPointer");
	}

	void HideHint() {
		TutorialManager.mainManager.RemoveHint();
	}

	void HideSpotlight() {
		TutorialSpotlight.Discard();
	}

	/// <summary>
	/// The guard means a second AllowClickOnly before UndoClickOnly adds nothing to the rotator.
	/// </summary>
	void AllowClickOnly() {
		if(!clickOnly) {
			clickOnly = true;
			Rotator.mainRotator.AddClickOnly();
		}
	}

	void UndoClickOnly() {
		if(clickOnly) {
			clickOnly = false;
			Rotator.mainRotator.RemoveClickOnly();
		}
	}

	void AllowRotateOnly() {
		if(!rotateOnly) {
			rotateOnly = true;
			Rotator.mainRotator.AddRotateOnly();
		}
	}

	void UndoRotateOnly() {
		if(rotateOnly) {
			rotateOnly = false;
			Rotator.mainRotator.RemoveRotateOnly();
		}
	}

	void SetSwipeSide() {
		Rotator.mainRotator.tutorialSwipeSide = Rotator.mainRotator.StickySide;
	}

	void StopTimer() {
		GameTimer.stopTimer = true;
	}

	void ResumeTimer() {
		GameTimer.stopTimer = false;
	}

	IEnumerator ResumeTimeEffect() {
		while(!GameStateManager.IsPlaying) {
			yield return null;
		}
	}

	void HighlightCombo() {
		StartCoroutine(AnimateHighlight());
	}

	IEnumerator AnimateHighlight() {
		bool toggle = false;
		// The highlighted face is the side opposite the rotator's sticky side.
		int frontSide = Cube.oppositeSide(Rotator.mainRotator.StickySide);
		ArrayList frontCubes = CubeManager.GetFrontCubeSide(frontSide);
		// Ten half-second steps, about five seconds in all. Toggle is false on even steps and true
		// on odd ones, so the last step (i = 9) leaves the highlight on.
		for(int i = 0; i < 10; i++) {
			foreach(Cube cube in frontCubes) {
				cube.innerCubeRenderer.EnableHighlight(Cube.CubeFacesToSubcubeFaces(Rotator.mainRotator.StickySide), toggle, default(Color));
			}

			toggle = !toggle;

			yield return new WaitForSeconds(0.5f);
		}
		Cube centerCube = frontCubes[4] as Cube; // assume that the middle of the 9x3 is the cube in the center of the screen

		int color = centerCube.GetSideColor(Rotator.mainRotator.StickySide, false);
		// The match count and the centre cube's colour are then passed on with the blockpop event.
		int combos = Logic.mainLogic.holder.TryMatch(Rotator.mainRotator.StickySide, centerCube, color);


		//trigger Blockingpopevent explicit with combos and color
		GameEventManager.sharedEventManager.triggerOccured(eGameEvent.blockpop, combos, color);
	}

}
