/*
 * Plays short looping tutorial animations on an in-game panel, with each animation chosen by a
 * string key. DisplayTutorial loads a set of frames into the shared UITextureAnimator, hides the
 * speech bubble, shows this object, sets the localized banner text and starts the sequence
 * coroutine for that key; an unrecognized key shows the bubble and hides this object instead. Each
 * sequence first hides the OK button, then loops forever, replaying pointers, charges, timer
 * values or render states, and shows OK partway through the first cycle. Most sequences also lift
 * one or more HUD panels above the tutorial panel's depth. Pressing OK runs the handler the
 * sequence installed: it puts back what that sequence changed, destroys its hint objects, stops
 * every coroutine on this component and clears itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameTutorial : MonoBehaviour {
	/// <summary>
	/// Holds the last key passed to DisplayTutorial, including unrecognized ones. Because it is
	/// static and nothing shown resets it, a repeated call with the same key returns at once, even
	/// from another instance or after a scene change. It starts empty, so the first real key always
	/// gets past the check.
	/// </summary>
	private static string animPlaying = string.Empty;
	public static Texture2D[] textureBank;

	/// <summary>
	/// Shared by all instances and rebound on every OnEnable, so the animator of the most recently
	/// enabled instance is the one every sequence steps.
	/// </summary>
	private static UITextureAnimator anim;

	/// <summary>
	/// DisplayTutorial replaces this with a lookup on each call, so any value assigned in the
	/// Inspector is not used there.
	/// </summary>
	public Transform speechBubble;
	/// <summary>
	/// Each sequence overwrites this button's simpleClick, and that handler is the only shown way
	/// out of a sequence's endless loop.
	/// </summary>
	public UIButton OKButton;

	/// <summary>
	/// BinaryUsesPowerTutSequence enlarges this texture and its OK handler sets it to 582 by 559.
	/// </summary>
	private UITexture tutorialPage;

	/// <summary>
	/// The values double as slot indices: CharGetsChargeTutSequence casts them directly, and the
	/// other sequences hard-code the same numbers (0 alpha, 1 primer, 2 overclocker, 3 binary).
	/// </summary>
	enum TalbeniaType
	{
		QT_Alpha = 0,
		QT_Primer = 1,
		QT_OverClocker = 2,
		QT_Binary = 3,
	};

	/// <summary>
	/// Picks where the three charge effects start and which axis they spread along in
	/// CharGetsChargeTutSequence; DisplayTutorial passes only CP_Bottom, CP_Top and CP_Right.
	/// </summary>
	enum ComboPosition
	{
		CP_Right = 0,
		CP_VerticalMid = 1,
		CP_Left = 2,
		CP_Top = 3,
		CP_HorizonMid = 4,
		CP_Bottom = 5,
	};

	public static InGameTutorial instance;

	/// <summary>
	/// Unity calls this synchronously from SetActive(true) when the parents are active, so
	/// DisplayTutorial activates the object before it touches anim; this matters on the first show.
	/// </summary>
	void OnEnable()
	{
		instance = this;
		anim = GetComponent<UITextureAnimator>();
		tutorialPage = GetComponent<UITexture>();
	}

	/// <summary>
	/// Example: a call with "TUTORIAL_SPEECH_L2_ANIM" loads three frames, starts
	/// CharGetsChargeTutSequence on slot 0 with bottom-row effects and sets the L2 banner. A second
	/// call with the same key does nothing.
	/// </summary>
	public void DisplayTutorial(string key, bool animated = true)
	{
		if(animPlaying == key)
			return;
		// Unity's overloaded equality makes this true when the component has been destroyed but a
		// stale reference is still being called.
		if(this == null)
		{
			Debug.LogError("No item");
			return;
		}
		// The parent must have a direct child named Yeller, and this object must have the
		// SideYeller/BG - Box/Body path with a UILabel. Otherwise the lookups return null and the
		// following calls throw.
		speechBubble = transform.parent.FindChild("Yeller");
		UILabel textContent = transform.FindChild("SideYeller/BG - Box/Body").GetComponent<UILabel>();
		switch (key) 
		{
		// Four frames go with the three SetNextFrame calls and the Restart in
		// TapComboTutorialSequence, stepping through frames 0 to 3 each cycle.
		case "TUTORIAL_SPEECH_L1_02_ANIM":
		// Every recognized key repeats this pair: the side panel replaces the speech bubble, and
		// activating this object runs OnEnable so anim is bound before its sprites are replaced.
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		anim.sprites = new Texture2D[4];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/3_in_a_row_01", typeof(Texture2D));
		anim.sprites[1] = (Texture2D)Resources.Load("TutorialArt/3_in_a_row_02", typeof(Texture2D));
		anim.sprites[2] = (Texture2D)Resources.Load("TutorialArt/3_in_a_row_03", typeof(Texture2D));
		anim.sprites[3] = (Texture2D)Resources.Load("TutorialArt/3_in_a_row_06", typeof(Texture2D));
		StartCoroutine(TapComboTutorialSequence());
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L1_01");
		break;
		// Three frames go with CharGetsChargeTutSequence, which steps twice (0, 1, 2) and then
		// restarts.
		case "TUTORIAL_SPEECH_L2_ANIM":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		anim.sprites = new Texture2D[3];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/E_gets_charged_01", typeof(Texture2D));
		anim.sprites[1] = (Texture2D)Resources.Load("TutorialArt/E_gets_charged_02", typeof(Texture2D));
		anim.sprites[2] = (Texture2D)Resources.Load("TutorialArt/E_gets_charged_03", typeof(Texture2D));
		// CP_Bottom with QT_Alpha places the effects along a horizontal row 75 pixels below the
		// panel centre and sends them to hire slot 0.
		StartCoroutine(CharGetsChargeTutSequence(ComboPosition.CP_Bottom, TalbeniaType.QT_Alpha));
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L2_01");
		break;
		case "TUTORIAL_SPEECH_L2_ANIM_2":
			speechBubble.gameObject.SetActive(false);
			gameObject.SetActive(true);
			anim.sprites = new Texture2D[3];
			anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/E_uses_power_01", typeof(Texture2D));
			anim.sprites[1] = (Texture2D)Resources.Load("TutorialArt/E_uses_power_02", typeof(Texture2D));
			anim.sprites[2] = (Texture2D)Resources.Load("TutorialArt/E_uses_power_03", typeof(Texture2D));
			StartCoroutine(EUsesPowerTutSequence());
			textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L2_02");
			break;
		case "TUTORIAL_SPEECH_L4_ANIM":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		anim.sprites = new Texture2D[3];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/primer_gets_charged_01", typeof(Texture2D));
		anim.sprites[1] = (Texture2D)Resources.Load("TutorialArt/primer_gets_charged_02", typeof(Texture2D));
		anim.sprites[2] = (Texture2D)Resources.Load("TutorialArt/primer_gets_charged_03", typeof(Texture2D));
		anim.Restart();
		StartCoroutine(CharGetsChargeTutSequence(ComboPosition.CP_Top, TalbeniaType.QT_Primer));
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L4_01");
		break;
		case "TUTORIAL_SPEECH_L4_ANIM_02":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		// A single frame is enough here: PrimerUsesPowerTutSequence never steps anim and only
		// switches the primer's render state.
		anim.sprites = new Texture2D[1];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/Primer_uses_power_01", typeof(Texture2D));
		anim.Restart();
		StartCoroutine(PrimerUsesPowerTutSequence());
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L4_02");
		break;
		case "TUTORIAL_SPEECH_L6_ANIM":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		anim.sprites = new Texture2D[3];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/Over_clocker_gets_charged_01", typeof(Texture2D));
		anim.sprites[1] = (Texture2D)Resources.Load("TutorialArt/Over_clocker_gets_charged_02", typeof(Texture2D));
		anim.sprites[2] = (Texture2D)Resources.Load("TutorialArt/Over_clocker_gets_charged_03", typeof(Texture2D));
		anim.Restart();
		StartCoroutine(CharGetsChargeTutSequence(ComboPosition.CP_Right, TalbeniaType.QT_OverClocker));
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L6_01");
		break;
		case "TUTORIAL_SPEECH_L6_ANIM_02":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		anim.sprites = new Texture2D[1];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/Over_clocker_uses_power_01", typeof(Texture2D));
		anim.Restart();
		StartCoroutine(OCUsesPowerTutSequence());
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L6_02");
		break;
		case "TUTORIAL_SPEECH_L8_ANIM":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		// Shows one still frame; BinaryGetsChargeTutSequence animates only the arrow hint and the
		// slot 3 charge.
		anim.sprites = new Texture2D[1];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/Binary_uses_power_01", typeof(Texture2D));
		anim.Restart();
		StartCoroutine(BinaryGetsChargeTutSequence());
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L8_01");
		break;
		case "TUTORIAL_SPEECH_L8_CHARGED_ANIM":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
		anim.sprites = new Texture2D[1];
		anim.sprites[0] = (Texture2D)Resources.Load("TutorialArt/BoomCannon_Tutorial_rebus", typeof(Texture2D));
		anim.Restart();
		StartCoroutine(BinaryUsesPowerTutSequence());
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L8_02");
		break;
		case "TUTORIAL_SPEECH_L10_ANIM":
		speechBubble.gameObject.SetActive(false);
		gameObject.SetActive(true);
			// Loads Crypto_1 to Crypto_10 (i + 1), which matches the nine SetNextFrame calls in
			// CryptomodeTutSequence before it restarts.
			anim.sprites = new Texture2D[10];
		for(int i=0;i<10;i++)
		{
			anim.sprites[i] = (Texture2D)Resources.Load("TutorialArt/Crypto_" + (i+1), typeof(Texture2D));
		}
		anim.Restart();
		StartCoroutine(CryptomodeTutSequence());
		textContent.text = LocalizationManager.GetFromKey("TUTORIAL_BANNER_L10_01");
		break;
		// Unity stops coroutines on a deactivated GameObject, so any sequence still running on
		// this object ends here as well.
		default:
		speechBubble.gameObject.SetActive(true);
		gameObject.SetActive(false);
		break;
		}

		// Recorded for every key, including ones that reach the default branch, so repeating those
		// is ignored too.
		animPlaying = key;
		// The sequence has already been started above and keeps running; this only disables the
		// animator component and redraws its current frame.
		if(!animated)
		{
			anim.enabled = false;
			anim.SetCurrentFrame();
		}
	}

	/// <summary>
	/// One cycle takes 4.5 s (1.5 + 1 + 1 + 1). OK appears 2.5 s into the first cycle, and a
	/// 500-point score flash marks the last frame.
	/// </summary>
	IEnumerator TapComboTutorialSequence()
	{
		OKButton.gameObject.SetActive(false);
		// Uses the first UICamera found to turn the panel's world position into screen pixels. It
		// runs once, so the pointer does not follow the panel if the panel moves later.
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Vector3 tutorialPos = hudCamera.WorldToScreenPoint(transform.position);
		GameObject pointer = null;
		// The delegate captures the pointer variable itself, not its value, so it sees whichever
		// pointer the loop created last.
		OKButton.simpleClick = delegate()
		{
			// With Unity's overloaded null check this is also false for a pointer the loop has
			// already destroyed, so a destroyed pointer is not destroyed twice.
			if(pointer != null)
				Destroy(pointer);
			
			// Stops this sequence and any other coroutine on this component, which ends the
			// otherwise endless loop below.
			StopAllCoroutines();
			OKButton.simpleClick = null;
		};
		
		while(true)
		{
			// Created and destroyed within the same cycle, so at most one tapping pointer exists
			// at a time.
			pointer = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(tutorialPos.x, tutorialPos.y), string.Empty);
			yield return new WaitForSeconds(1.5f);
			anim.SetNextFrame();
			yield return new WaitForSeconds(1.0f);
			OKButton.gameObject.SetActive(true);
			Destroy(pointer);
			anim.SetNextFrame();
			yield return new WaitForSeconds(1.0f);
			anim.SetNextFrame();
			ScoreFlash.Push(500);
			yield return new WaitForSeconds(1.0f);
			anim.Restart();
		}
	}

	/// <summary>
	/// One cycle takes 3.5 s: a pointer taps the combo, three charge effects fly to the slot, the
	/// slot gains 5 charge, and both the charge and the frames reset. Example for CP_Right: the
	/// offset is (75, 0) and the spread is vertical, so the effects start at (x + 75, y - 75), (x +
	/// 75, y) and (x + 75, y + 75) relative to the panel centre.
	/// </summary>
	IEnumerator CharGetsChargeTutSequence(ComboPosition comboPos, TalbeniaType qType)
	{
		// The slot index is taken straight from the enum value, so the order of TalbeniaType must
		// match the order of hireSlots and talbeniaSlotHired.
		int slotIndex = (int)qType;
		Vector2 comboOffset = Vector2.zero;
		float vertical = 0.0f;
		float horizontal = 0.0f;
		// The offset moves the whole row or column off the panel centre. Only one of horizontal
		// and vertical is non-zero, and it sets the spread axis; mid positions keep a zero offset.
		switch(comboPos)
		{
		case ComboPosition.CP_Bottom:
			comboOffset = Vector2.up * -75.0f;
			horizontal = 75.0f;
			break;
		case ComboPosition.CP_HorizonMid:
			horizontal = 75.0f;
			break;
		case ComboPosition.CP_Top:
			comboOffset = Vector2.up * 75.0f;
			horizontal = 75.0f;
			break;
		case ComboPosition.CP_Left:
			comboOffset = Vector2.right * -75.0f;
			vertical = 75.0f;
			break;
		case ComboPosition.CP_VerticalMid:
			vertical = 75.0f;
			break;
		case ComboPosition.CP_Right:
			comboOffset = Vector2.right * 75.0f;
			vertical = 75.0f;
			break;
		default: break;
		}
		OKButton.gameObject.SetActive(false);
		// Lifting the slot panel one above the tutorial panel draws it over the tutorial; its old
		// depth is kept so the OK handler can put it back.
		UIPanel talbeniaUiPanel = TalbeniaHandler.mainHandler.hireSlots[slotIndex].GetComponent<UIPanel>();
		UIPanel tutorialUiPanel = transform.parent.gameObject.GetComponent<UIPanel>();
		int talbeniaDefaultDepth = talbeniaUiPanel.depth;
		talbeniaUiPanel.depth = tutorialUiPanel.depth + 1;
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Vector3 talbeniaScreenPos = hudCamera.WorldToScreenPoint(TalbeniaHandler.mainHandler.hireSlots[slotIndex].transform.position);
		Vector3 tutorialPos = hudCamera.WorldToScreenPoint(transform.position);
		GameObject pointer = null;
		GameObject arrowHint = null;
		OKButton.simpleClick = delegate()
		{
			talbeniaUiPanel.depth = talbeniaDefaultDepth;
			// OK can be pressed while the cycle's 5 charge is still granted, so the handler clears it.
			TalbeniaHandler.talbeniaSlotHired[slotIndex].Discharge();
			if(pointer != null)
				Destroy(pointer);
			if(arrowHint != null)
				Destroy(arrowHint);
			
			StopAllCoroutines();
			OKButton.simpleClick = null;
		};
		
		while(true)
		{
			pointer = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(tutorialPos.x + comboOffset.x, tutorialPos.y + comboOffset.y), string.Empty);
			// Taken from the new pointer each cycle so the pointer's own frames step and restart
			// in step with anim.
			UITextureAnimator pointerAnimator = pointer.GetComponentInChildren<UITextureAnimator>();
			yield return new WaitForSeconds(1.5f);
			anim.SetNextFrame();
			// i runs over -1, 0 and 1, giving three effects one spacing apart and centred on the
			// offset point.
			for(int i = -1; i < 2; i++)
			{
				Cube.CreateChargeEffect(tutorialPos.x + (i * horizontal) + comboOffset.x, tutorialPos.y + (i * vertical) + comboOffset.y, 
				                        talbeniaScreenPos.x, talbeniaScreenPos.y, 1, 0.5f);
			}
			// Grants 5 charge of the slot's own loveColor so the slot shows a charged state while
			// the effects arrive.
			TalbeniaHandler.talbeniaSlotHired[slotIndex].gainCharge(TalbeniaHandler.talbeniaSlotHired[slotIndex].loveColor, 5);
			yield return new WaitForSeconds(1.0f);
			anim.SetNextFrame();
			pointerAnimator.SetNextFrame();
			OKButton.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.0f);
			anim.Restart();
			pointerAnimator.Restart();
			// Paired with gainCharge above, so the charge is undone before the next cycle grants
			// it again.
			TalbeniaHandler.talbeniaSlotHired[slotIndex].Discharge();
			Destroy(pointer);
		}
	}
	
	/// <summary>
	/// Hard-codes slot 0. Each cycle shows the alpha's charged art for 1.5 s, then its deployed art
	/// while anim steps through three frames, 4 s in all. OK appears after 2 s.
	/// </summary>
	IEnumerator EUsesPowerTutSequence()
	{
		OKButton.gameObject.SetActive(false);

		Talbenia alpha = TalbeniaHandler.talbeniaSlotHired[0];
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Vector3 talbeniaScreenPos = hudCamera.WorldToScreenPoint(TalbeniaHandler.mainHandler.hireSlots[0].transform.position);
		UIPanel talbeniaUiPanel = TalbeniaHandler.mainHandler.hireSlots[0].GetComponent<UIPanel>();
		UIPanel tutorialUiPanel = transform.parent.gameObject.GetComponent<UIPanel>();
		int talbeniaDefaultDepth = talbeniaUiPanel.depth;
		talbeniaUiPanel.depth = tutorialUiPanel.depth + 1;
		GameObject pointer = null;
		OKButton.simpleClick = delegate()
		{
			talbeniaUiPanel.depth = talbeniaDefaultDepth;
			// Leaves the alpha in its deployed art rather than whatever state the loop had reached
			// when OK was pressed.
			alpha.currentRenderState = TalbeniaManager.TalbeniaCollection[alpha.CharacterKey].artContainer.deployed;
			if(pointer != null)
				Destroy(pointer);
			
			StopAllCoroutines();
			OKButton.simpleClick = null;
		};
		
		while(true)
		{
			Debug.Log("EUsesPowerTutSequence");
			alpha.currentRenderState = TalbeniaManager.TalbeniaCollection[alpha.CharacterKey].artContainer.charged;
			pointer = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(talbeniaScreenPos.x, talbeniaScreenPos.y), string.Empty);
			yield return new WaitForSeconds(1.5f);
			alpha.currentRenderState = TalbeniaManager.TalbeniaCollection[alpha.CharacterKey].artContainer.deployed;
			anim.SetNextFrame();
			yield return new WaitForSeconds(0.5f);
			anim.SetNextFrame();
			OKButton.gameObject.SetActive(true);
			yield return new WaitForSeconds(2.0f);
			anim.Restart();
			Destroy(pointer);
		}
	}

	/// <summary>
	/// Shows the primer (slot 1) using its power on the alpha (slot 0). Both panels are lifted
	/// above the tutorial. Each 3.5 s cycle switches the primer from charged to idle and gives slot
	/// 0 5 charge, which is removed at the end of the cycle.
	/// </summary>
	IEnumerator PrimerUsesPowerTutSequence()
	{
		OKButton.gameObject.SetActive(false);
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Talbenia primerTalbenia = TalbeniaHandler.talbeniaSlotHired[1];
		UIPanel talbeniaUiPanel = TalbeniaHandler.mainHandler.hireSlots[1].GetComponent<UIPanel>();
		UIPanel alphaTalbeniaUiPanel = TalbeniaHandler.mainHandler.hireSlots[0].GetComponent<UIPanel>();
		UIPanel tutorialUiPanel = transform.parent.gameObject.GetComponent<UIPanel>();
		int talbeniaDefaultDepth = talbeniaUiPanel.depth;
		alphaTalbeniaUiPanel.depth = talbeniaUiPanel.depth = tutorialUiPanel.depth + 1;
		GameObject pointer = null;
		GameObject arrowHint = null;
		OKButton.simpleClick = delegate()
		{
			alphaTalbeniaUiPanel.depth = talbeniaUiPanel.depth = talbeniaDefaultDepth;
			// Returns the primer to its charged art and clears slot 0's charge, so no charge
			// granted by the loop is left behind.
			primerTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[primerTalbenia.CharacterKey].artContainer.charged;
			TalbeniaHandler.talbeniaSlotHired[0].Discharge();
			if(pointer != null)
				Destroy(pointer);

			if(arrowHint != null)
				Destroy(arrowHint);
			
			StopAllCoroutines();
			OKButton.simpleClick = null;
		};
		
		while(true)
		{
			// Unlike the other sequences, the slot position is recomputed every cycle, so the
			// pointer follows slot 1 if it moves.
			Vector3 talbeniaScreenPos = hudCamera.WorldToScreenPoint(TalbeniaHandler.mainHandler.hireSlots[1].transform.position);
			primerTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[primerTalbenia.CharacterKey].artContainer.charged;
			pointer = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(talbeniaScreenPos.x, talbeniaScreenPos.y), string.Empty);
			yield return new WaitForSeconds(1.5f);
			primerTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[primerTalbenia.CharacterKey].artContainer.idle;
			talbeniaScreenPos = hudCamera.WorldToScreenPoint(TalbeniaHandler.mainHandler.hireSlots[0].transform.position);
			TalbeniaHandler.talbeniaSlotHired[0].gainCharge(TalbeniaHandler.talbeniaSlotHired[0].loveColor, 5);
			OKButton.gameObject.SetActive(true);
			yield return new WaitForSeconds(2.0f);
			Destroy(pointer);
			TalbeniaHandler.talbeniaSlotHired[0].Discharge();
			primerTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[primerTalbenia.CharacterKey].artContainer.charged;
		}
	}

	/// <summary>
	/// Shows the overclocker (slot 2) stopping the clock. The clock panel and the slot panel are
	/// lifted together, and both old depths are kept for the handler. Each 4.5 s cycle counts the
	/// displayed timer down and then highlights the clock.
	/// </summary>
	IEnumerator OCUsesPowerTutSequence()
	{
		OKButton.gameObject.SetActive(false);
		// Called once before the clock position is read, and the clock panel is then lifted with
		// the slot.
		HudCommander.instance.SetClockCounter();
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Vector3 clockScreenPos = hudCamera.WorldToScreenPoint(HudCommander.instance.timeGraphicsContainer.transform.position);
		Talbenia ocTalbenia = TalbeniaHandler.talbeniaSlotHired[2];
		Vector3 talbeniaScreenPos = hudCamera.WorldToScreenPoint(TalbeniaHandler.mainHandler.hireSlots[2].transform.position);
		UIPanel talbeniaUiPanel = TalbeniaHandler.mainHandler.hireSlots[2].GetComponent<UIPanel>();
		UIPanel clockUiPanel = HudCommander.instance.timeGraphicsContainer.transform.parent.GetComponent<UIPanel>();
		UIPanel tutorialUiPanel = transform.parent.gameObject.GetComponent<UIPanel>();
		int talbeniaDefaultDepth = talbeniaUiPanel.depth;
		int clockDefaultDepth = clockUiPanel.depth;
		clockUiPanel.depth = talbeniaUiPanel.depth = tutorialUiPanel.depth + 1;
		GameObject pointer = null;
		GameObject arrow = null;
		OKButton.simpleClick = delegate()
		{
			talbeniaUiPanel.depth = talbeniaDefaultDepth;
			clockUiPanel.depth = clockDefaultDepth;
			ocTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[ocTalbenia.CharacterKey].artContainer.deployed;
			if(pointer != null)
				Destroy(pointer);
			if(arrow != null)
				Destroy(arrow);

			StopAllCoroutines();
			OKButton.simpleClick = null;
		};

		while(true)
		{
			// Reset at the start of every cycle, so the three decrements below show 26, 25 and 24
			// and then start again at 26.
			float timeLeft = 27.0f;
			ocTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[ocTalbenia.CharacterKey].artContainer.charged;
			timeLeft -= 1;
			// Writes straight into the shared game timer and redraws it, so the tutorial drives
			// the real HUD clock display while it runs.
			GameTimer.mainTimer.timeLeft = timeLeft;
			GameTimer.mainTimer.UpdateRenderer();
			yield return new WaitForSeconds(1);
			// The pointer sits 50 pixels above the slot centre.
			pointer = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(talbeniaScreenPos.x, talbeniaScreenPos.y + 50), string.Empty);
			yield return new WaitForSeconds(0.5f);
			timeLeft -= 1;
			GameTimer.mainTimer.timeLeft = timeLeft;
			GameTimer.mainTimer.UpdateRenderer();
			yield return new WaitForSeconds(1.0f);
			timeLeft -= 1;
			GameTimer.mainTimer.timeLeft = timeLeft;
			GameTimer.mainTimer.UpdateRenderer();
			ocTalbenia.currentRenderState = TalbeniaManager.TalbeniaCollection[ocTalbenia.CharacterKey].artContainer.deployed;
			HudCommander.instance.HighlighElement(HudCommander.HudElement.HE_CLOCK, 0.1f, 0.3f, 1.5f, 3.0f);
			OKButton.gameObject.SetActive(true);
			yield return new WaitForSeconds(2.0f);
			Destroy(pointer);
		}
	}

	/// <summary>
	/// Hard-codes slot 3. Each 4 s cycle places an arrow hint 100 pixels above the slot and grants
	/// 3 charge for 3 s, then discharges and waits 1 s. OK appears after the first 3 s.
	/// </summary>
	IEnumerator BinaryGetsChargeTutSequence()
	{
		OKButton.gameObject.SetActive(false);
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Vector3 talbeniaScreenPos = hudCamera.WorldToScreenPoint(TalbeniaHandler.mainHandler.hireSlots[3].transform.position);
		UIPanel talbeniaUiPanel = TalbeniaHandler.mainHandler.hireSlots[3].GetComponent<UIPanel>();
		UIPanel tutorialUiPanel = transform.parent.gameObject.GetComponent<UIPanel>();
		int talbeniaDefaultDepth = talbeniaUiPanel.depth;
		talbeniaUiPanel.depth = tutorialUiPanel.depth + 1;
		GameObject pointer = null;
		OKButton.simpleClick = delegate()
		{
			talbeniaUiPanel.depth = talbeniaDefaultDepth;
			// Clears any charge the loop left on slot 3 if OK is pressed during the 3 s wait.
			TalbeniaHandler.talbeniaSlotHired[3].Discharge();
			if(pointer != null)
				Destroy(pointer);

			StopAllCoroutines();
			OKButton.simpleClick = null;
		};

		while(true)
		{
			pointer = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_2_arrow", new Vector2(talbeniaScreenPos.x, talbeniaScreenPos.y + 100), string.Empty);
			TalbeniaHandler.talbeniaSlotHired[3].gainCharge(TalbeniaHandler.talbeniaSlotHired[3].loveColor, 3);
			yield return new WaitForSeconds(3.0f);
			OKButton.gameObject.SetActive(true);
			TalbeniaHandler.talbeniaSlotHired[3].Discharge();
			Destroy(pointer);
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Enlarges the tutorial page to 1280 by 728 for this image. The handler sets it to 582 by 559
	/// when OK is pressed. Each 4 s cycle switches the binary from idle to deployed and back under
	/// a tapping pointer.
	/// </summary>
	IEnumerator BinaryUsesPowerTutSequence()
	{
		OKButton.gameObject.SetActive(false);
		Talbenia binary = TalbeniaHandler.talbeniaSlotHired[3];
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Vector3 talbeniaScreenPos = hudCamera.WorldToScreenPoint(TalbeniaHandler.mainHandler.hireSlots[3].transform.position);
		Vector3 tutorialPos = hudCamera.WorldToScreenPoint(transform.position);
		UIPanel talbeniaUiPanel = TalbeniaHandler.mainHandler.hireSlots[3].GetComponent<UIPanel>();
		UIPanel tutorialUiPanel = transform.parent.gameObject.GetComponent<UIPanel>();
		int talbeniaDefaultDepth = talbeniaUiPanel.depth;
		talbeniaUiPanel.depth = tutorialUiPanel.depth + 1;
		GameObject pointer1 = null;
		GameObject pointer2 = null;
		GameObject arrow = null;
		tutorialPage.width = 1280;
		tutorialPage.height = 728;

		OKButton.simpleClick = delegate()
		{
			talbeniaUiPanel.depth = talbeniaDefaultDepth;
			// Leaves the binary in its idle art whatever point the loop had reached.
			binary.currentRenderState = TalbeniaManager.TalbeniaCollection[binary.CharacterKey].artContainer.idle;
			if(pointer1 != null)
				Destroy(pointer1);
			if(pointer2 != null)
				Destroy(pointer2);
			if(arrow != null)
				Destroy(arrow);
			
			StopAllCoroutines();
			OKButton.simpleClick = null;
			tutorialPage.width = 582;
			tutorialPage.height = 559;
		};
		
		while(true)
		{
			pointer1 = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(talbeniaScreenPos.x, talbeniaScreenPos.y + 50), string.Empty);
			yield return new WaitForSeconds(1.5f);
			binary.currentRenderState = TalbeniaManager.TalbeniaCollection[binary.CharacterKey].artContainer.deployed;
			OKButton.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			Destroy(pointer1);
			binary.currentRenderState = TalbeniaManager.TalbeniaCollection[binary.CharacterKey].artContainer.idle;
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// The crypto hint is created once, 200 pixels right of and 150 above the panel centre, and
	/// lives until OK. One cycle takes 9.5 s: 2 s of flicker, then 7.5 s of pointer taps. anim
	/// steps nine times through its ten frames and the hint steps five times, then both restart.
	/// </summary>
	IEnumerator CryptomodeTutSequence()
	{
		OKButton.gameObject.SetActive(false);
		Camera hudCamera = FindObjectOfType<UICamera>().camera;
		Vector3 tutorialPos = hudCamera.WorldToScreenPoint(transform.position);
		GameObject cryptoHint = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_10_crypto", new Vector2(tutorialPos.x + 200, tutorialPos.y + 150), string.Empty);
		UITextureAnimator cryptoHintAnim = cryptoHint.GetComponentInChildren<UITextureAnimator>();
		GameObject pointer1 = null;
		GameObject pointer2 = null;
		GameObject pointer3 = null;
		GameObject arrow = null;

		OKButton.simpleClick = delegate()
		{
			if(pointer1 != null)
				Destroy(pointer1);
			if(pointer2 != null)
				Destroy(pointer2);
			if(pointer3 != null)
				Destroy(pointer3);
			if(arrow != null)
				Destroy(arrow);
			// Destroyed without a check because it is created before the handler exists and
			// nothing else destroys it.
			Destroy(cryptoHint);
			StopAllCoroutines();
			OKButton.simpleClick = null;
		};
		while(true)
		{
			// Four back-and-forth steps of 0.25 s each make the hint flicker for 2 s before the
			// tapping starts.
			for(int i = 0; i < 4; i++)
			{
				cryptoHintAnim.SetPreviousFrame();
				yield return new WaitForSeconds(0.25f);
				cryptoHintAnim.SetNextFrame();
				yield return new WaitForSeconds(0.25f);
			}
			anim.SetNextFrame();
			// The first tap is at the panel centre; the two later taps are 50 pixels to the right.
			pointer1 = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(tutorialPos.x, tutorialPos.y), string.Empty);
			yield return new WaitForSeconds(1.5f);
			anim.SetNextFrame();
			cryptoHintAnim.SetNextFrame();
			yield return new WaitForSeconds(0.5f);
			Destroy(pointer1);
			anim.SetNextFrame();
			cryptoHintAnim.SetNextFrame();
			OKButton.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			pointer2 = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(tutorialPos.x + 50, tutorialPos.y), string.Empty);
			anim.SetNextFrame();
			cryptoHintAnim.SetNextFrame();
			yield return new WaitForSeconds(1.5f);
			anim.SetNextFrame();
			yield return new WaitForSeconds(0.5f);
			Destroy(pointer2);
			anim.SetNextFrame();
			yield return new WaitForSeconds(0.5f);
			pointer3 = TutorialManager.mainManager.CreateTutorialHintAt("Tutorial_1_2_tapping", new Vector2(tutorialPos.x + 50, tutorialPos.y), string.Empty);
			anim.SetNextFrame();
			yield return new WaitForSeconds(1.5f);
			anim.SetNextFrame();
			cryptoHintAnim.SetNextFrame();
			yield return new WaitForSeconds(0.5f);
			Destroy(pointer3);
			anim.SetNextFrame();
			cryptoHintAnim.SetNextFrame();
			yield return new WaitForSeconds(0.5f);
			// Both animators go back to their first frame so the next cycle's flicker and nine
			// steps start from the same place.
			cryptoHintAnim.Restart();
			anim.Restart();
		}
	}
}
