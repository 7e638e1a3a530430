/*
 * Keeps a scrolling on-screen log. Each Unity log message is upper-cased, pushed onto the top of a
 * fixed-size buffer and copied into the TextMesh lines on the next frame. Touching with more than
 * three fingers toggles the panel, which slides between local y 5.1 and 0 over ShowTime seconds.
 */
using UnityEngine;

public class Console : MonoBehaviour {
	private static float ShowTime = 0.2f;
	
	public TextMesh[] textLines;
	
	private string[] buffer;
	
	private bool isShown = false, bufferUpdated;
	private float showTimer = 0;
	
	// Use this for initialization
	void Start () {
		buffer = new string[Tuner.BufferLength];
		for ( int i = 0; i < Tuner.BufferLength; ++i ) {
			// Each line shows its slot index until real messages push it out.
			buffer[i] = string.Empty + i;
		}
		
		bufferUpdated = true;
		showTimer = ShowTime;
		Application.RegisterLogCallback((text, stackTrace, type) => Log(text));
	}
	
	public void Log( string text ) {
		// Shifts from the bottom up so no entry is overwritten before it moves; the oldest line
		// drops off the end.
		for ( int i = Tuner.BufferLength - 1; i > 0; --i ) {
			buffer[i] = buffer[i-1];
		}
		buffer[0] = text.ToUpper();
		bufferUpdated = true;
	}
	
	public void ShowConsole () {
		isShown = true;
		showTimer = 0.0f;
	}
	
	public void HideConsole () {
		isShown = false;
		showTimer = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// Count the number of fingers touching the screen.
		int touchCount = 0;
		foreach ( Touch tch in Input.touches ) {
			if ( tch.phase != TouchPhase.Ended && tch.phase != TouchPhase.Canceled ) {
				touchCount++;
			}
		}
		if ( touchCount > 3 ) { //If more than 3 fingers are pressed
			// Waiting for a finished slide stops a held touch from flipping the panel every frame.
			// It still flips again after each slide while the fingers stay down.
			if ( showTimer >= ShowTime ) { //And the previous transition has finished
				if ( isShown == false ) {
					ShowConsole();
				}
				else {
					HideConsole();
				}
			}
		}
		
		
		if ( bufferUpdated ) {
			for ( int i = 0; i < textLines.Length; ++i ) {
				textLines[i].text = buffer[i];
			}
			bufferUpdated = false;
		}
		
		if ( isShown == true ) {
			if ( showTimer < ShowTime ) {
				showTimer += Time.deltaTime;
				transform.localPosition = new Vector3( 0, (5.1f) - (5.1f*(showTimer/ShowTime)), 0.5f );
				if ( showTimer >= ShowTime ) {
					transform.localPosition = new Vector3( 0, 0, 0.5f );
				}
			}
		}
		else {
			if ( showTimer < ShowTime ) {
				showTimer += Time.deltaTime;
				transform.localPosition = new Vector3( 0, (5.1f*(showTimer/ShowTime)), 0.5f );
				if ( showTimer >= ShowTime ) {
					transform.localPosition = new Vector3( 0, 5.1f, 0.5f );
				}
			}
		}
	}
}
