/*
 * Drives the tutorial UI: an architect with a speech label sliding in on the left or right, a
 * looping swipe, a pointing hand, a small hint image, and a big hint panel that blocks input and
 * pauses the game. Awake stores a static instance and hides every element. Callers then show and
 * hide pieces through the public methods. The archPosition and architectSpawned flags let a repeat
 * spawn on the same side only change the speech.
 */
using UnityEngine;

public class TutorialAnimationManager : MonoBehaviour {
	public static TutorialAnimationManager instance;
	public Animation architect;
	public Animation swipe; //play this animation infinitely to create a looping swiping effect
	public Animation hand;
	public Animation bigHint;
	
	public UILabel speechlabel;
	public UILabel bigHintlabel;
	
	public UIAnchor handAnchor;
	public UIAnchor architectAnchor;
	public UIAnchor hintAnchor;
	public UIAnchor bigHintAnchor;
	
	public UITexture hintImage;
	public UITexture bigHintImage;
	public UITexture bigHintSign;
	public UITexture bigHintDarkBackground;
	
	public UIButton hintButton;
	
	private bool architectSpawned = false;
	private int archPosition = 0; //0: not on screen, 1: on the left, 2: on the right
	
	void Awake()
	{
		instance = this;
		ResetTutorialAnimation();
	}
	
	public void SpawnArchitectLeft (string text) {
		// Early out if the architect is on the left already.
		if ( architectSpawned && archPosition == 1 && architect["SpawnArchitect"].normalizedTime >= 1.0f ) {
			UpdateSpeech(text);
			return;
		}
		archPosition = 1;
		
		architectAnchor.gameObject.SetActive(true);
		speechlabel.text = text;
		architect.Play("SpawnArchitect");
		Vector2 v = architectAnchor.relativeOffset;
		// Only the sign of the anchor's x offset changes, which keeps the scene's distance from
		// centre; left is negative and right is positive.
		v.x = -Mathf.Abs(v.x);
		architectAnchor.relativeOffset = v;
		architectSpawned = true;
	}
	
	public void SpawnArchitectRight (string text) {
		// Early out if the architect is on the right already.
		if ( architectSpawned && archPosition == 2 && architect["SpawnArchitect"].normalizedTime >= 1.0f ) {
			UpdateSpeech(text);
			return;
		}
		archPosition = 2;
		
		architectAnchor.gameObject.SetActive(true);
		speechlabel.text = text;
		architect.Play("SpawnArchitect");
		Vector2 v = architectAnchor.relativeOffset;
		v.x = Mathf.Abs(v.x);
		architectAnchor.relativeOffset = v;
		architectSpawned = true;
	}
	
	public void UpdateSpeech (string text) {
		speechlabel.text = text;
		architect.Play("UpdateSpeech");
	}
	
	public void DespawnArchitect () {
		// The exit animation plays only if the architect was up, but the flags reset either way,
		// so the next spawn runs in full.
		if ( architectSpawned ) {
			architect.Play("DespawnArchitect");
		}
		archPosition = 0;
		architectSpawned = false;
	}
	
	public void SwipeStart () {
		swipe.gameObject.SetActive(true);
		swipe.Rewind();
		swipe.Play();
	}
	
	public void SwipeStop () {
		swipe.gameObject.SetActive(false);
	}
	
	public bool ShowHintimage ( string text )
	{
		
		// The argument names both the texture under Resources/TutorialArt and, upper-cased with
		// _TEXT added, the localization key, so "swipe" looks up SWIPE_TEXT. A missing texture
		// returns false and shows nothing.
		Texture itemTex = Resources.Load<Texture>("TutorialArt/"+text);
		if ( itemTex == null )
			return false;
		
		hintAnchor.gameObject.SetActive(true);
		
		bigHintlabel.text = LocalizationManager.GetFromKey(text.ToUpper()+"_TEXT");
		bigHintImage.mainTexture = itemTex;
		hintImage.mainTexture = itemTex;
		
		return true;
	}
	
	public void SpawnBigHint () {
		bigHintlabel.depth = 20;
		bigHintImage .depth = 15;
		bigHintSign .depth = 10;
		bigHintDarkBackground .depth = 5;
		
		bigHintAnchor.gameObject.SetActive(true);
		bigHint.Rewind();
		bigHint.Play("SpawnBigHint");
		ActionBlocker.EnableBlocker();
		
		GameStateManager.Pause();
	}
	
	public void DespawnBigHint () {
		bigHint.Rewind();
		bigHint.Play("DespawnBigHint");
		
		GameObject pauseScreen = NGUIManager.SceneBank["Screen - Pause"];
		// The blocker is lifted after half a second only when the pause screen exists and is
		// inactive; if the pause screen is open, the blocker stays on here.
		if ( pauseScreen != null && !pauseScreen.activeInHierarchy ) {
			Logic.mainLogic.StartCoroutine( ActionBlocker.DisableBlockerDelay(0.5f, true) );
		}
	}
	
	public void HideHintimage () {
		hintAnchor.gameObject.SetActive(false);
	}
	
	public void PointStart (Vector2 screenSpace) {
		handAnchor.gameObject.SetActive(true);
		
		handAnchor.relativeOffset = screenSpace;
		hand.Play("tutorial_tap");
	}
	
	public void PointStop () {
		hand.Play("tutorial_thumb");
	}
	
	public void ResetTutorialAnimation () {
		swipe.gameObject.SetActive(false);
		architectAnchor.gameObject.SetActive(false);
		bigHintAnchor.gameObject.SetActive(false);
		hintAnchor.gameObject.SetActive(false);
		handAnchor.gameObject.SetActive(false);
	}
}
