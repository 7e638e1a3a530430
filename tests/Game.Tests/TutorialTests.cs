/*
 * Exercises the tutorial system in two ways. One test drives a full game run from a command script
 * and checks the order of logged events and screen dumps. The rest build just the scene objects a
 * feature reaches, under one shared root, then step frames with Wait, Tap and Key. Two flow tests
 * write a small tutorial bank straight into the manager's private field, so no download is needed.
 * Each test starts from fresh prefs, and several tests reset static instances such as
 * NGUIManager.instance at their end so later tests do not reach destroyed objects.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// J13: the level tutorial flow from the tutorial data, the keyed tutorials and the in-game tutorial panels.
	public class TutorialTests : IDisposable
	{
		/// <summary>
		/// Parent of every object made through Add, so disposing it removes a test's whole scene at
		/// once.
		/// </summary>
		readonly GameObject root = new GameObject("tutorial test");

		public TutorialTests()
		{
			// Saved tutorial keys such as "Swipe" or "Two" would otherwise carry over and make
			// HasPlayed true in a later test.
			FreshPrefs();
		}

		public void Dispose()
		{
			Object.Destroy(root);
			// Object.Destroy only takes effect at the end of a frame, so one frame is run to
			// finish it before the next test builds its objects.
			EngineHost.Frame();
		}

		[Fact]
		public void LevelOneTutorialRunsItsStepsInOrderAndTheSwipeTutorialShowsOnce()
		{
			var run = new HostRun();
			// The tap and swipe pair is played twice: first while the level-one flow has the
			// rotator locked, then after it unlocks. "click Button" closes the keyed swipe
			// tutorial, and the last swipe checks that it does not open again.
			string o = run.Run("wait 8\ntap TitleCube\nwait 6\nscreen\ntap 320 1050\nwait 2\nswipe 100 568 500 568\nwait 4\nscreen\n"
				+ "tap 320 568\nwait 2\nscreen\ntap 320 1050\nwait 2\nswipe 100 568 500 568\nwait 2\nscreen\n"
				+ "click Button\nwait 1\nswipe 100 568 500 568\nwait 2\nprefs");
			string[] steps = { "twistbutton:hide", "cube:rotator:lock", "speech:left", "goaldisplay:show", "cube:forcecombo:front",
				"hint:tap", "speech:right", "twistbutton:show", "cube:rotator:unlock", "hintimage:show", "hintimage:hide" };
			// IndexOf gives -1 for an event that never fired, so the next assertion catches
			// missing steps. Comparing with the sorted copy proves they fired in the listed order.
			int[] at = steps.Select(s => o.IndexOf("GA event: level1:" + s + "\n")).ToArray();
			Assert.All(at, i => Assert.True(i > 0));
			Assert.Equal(at.OrderBy(i => i), at);
			// Finds the n-th echo of a command in the output. For example, Cmd("screen", 4) is the
			// last of the four screen dumps, and Cmd("tap 320 1050", 2) is the second tap at the
			// bottom of the screen.
			int Cmd(string c, int n = 1) { int i = -1; for (int k = 0; k < n; k++) i = o.IndexOf("> " + c, i + 1); return i; }
			// each wait: the tap, the combination, the tap, the swipe
			Assert.InRange(at[3], Cmd("tap 320 1050"), Cmd("swipe 100 568 500 568"));
			Assert.InRange(at[6], Cmd("tap 320 568"), Cmd("tap 320 1050", 2));
			Assert.InRange(at[7], Cmd("tap 320 1050", 2), Cmd("swipe 100 568 500 568", 2));
			Assert.InRange(at[10], Cmd("swipe 100 568 500 568", 2), Cmd("screen", 4));
			// Substring takes a start and a length, so each window is one command's position up to
			// the next one's.
			Assert.Contains("Architect/Speech: Welcome! Tap a group", o.Substring(Cmd("screen"), Cmd("tap 320 1050") - Cmd("screen")));
			Assert.Contains("Architect/Speech: Great! Swipe to turn", o.Substring(Cmd("screen", 3)));
			// locked: the first swipe turns nothing; unlocked: the second does
			Assert.DoesNotContain("RotateCube_Tick", o.Substring(Cmd("swipe 100 568 500 568"), Cmd("screen", 2) - Cmd("swipe 100 568 500 568")));
			Assert.Contains("RotateCube_Tick", o.Substring(Cmd("swipe 100 568 500 568", 2), Cmd("screen", 4) - Cmd("swipe 100 568 500 568", 2)));
			// 3 idle seconds: the hint on the blocks
			Assert.Contains(" (hint)", o.Substring(Cmd("screen", 2), Cmd("tap 320 568") - Cmd("screen", 2)));
			// the keyed swipe tutorial: its text and button, the panel off for a plain key; OK closes it; saved; not again
			Assert.Contains("SpeechBubble/Yeller/BG - Box/Body: Swipe to turn the cube!", o);
			Assert.Contains("SpeechBubble/Button/UILabel: Got it", o);
			Assert.DoesNotContain("InGameTutorial/SideYeller", o);
			Assert.True(o.IndexOf("[screen] close SpeechBubble") > Cmd("click Button"));
			// Splitting on the open marker and skipping the text before the first one leaves one
			// piece per opening, so Single means it opened exactly once.
			Assert.Single(o.Split("[screen] open SpeechBubble").Skip(1));
			Assert.Contains("[prefs] Swipe = 1", o);
		}

		[Fact]
		public void LevelFlowRunsEachStepOnlyAfterTheActionItWaitsFor()
		{
			TutorialAnimationManager anim = NewAnimations();
			Rotator rot = NewRotator();
			GameObject lg = Child(root, "Logic");
			lg.SetActive(false);
			Logic.mainLogic = lg.AddComponent<Logic>();
			LevelManager.activeLevel = new MapNode { levelNumberBadge = "T" };
			TutorialManager m = NewManager();
			// Each row is an event type, its text id and the action it waits for. Every row uses
			// level "T" and trigger "init", matching the badge of the active level set above.
			string[][] steps = { new[] { "speech:left", "HELLO", "TapAnywhere" }, new[] { "cube:rotator:lock", "", "TapAnywhere" },
				new[] { "hint:tap", "", "LegalCombo" }, new[] { "cube:rotator:unlock", "", "Swipe" }, new[] { "speech:right", "BYE", "wait:500" },
				new[] { "combohints:enable", "", "" } };
			string bank = "{\"data\":[" + string.Join(",", steps.Select(s => "{\"Level\":\"T\",\"TriggerKey\":\"init\",\"EventType\":\"" + s[0]
				+ "\",\"TextID\":\"" + s[1] + "\",\"EventVarX\":\"\",\"EventVarY\":0,\"Delay_(ms)\":0,\"ActionReqd\":\"" + s[2] + "\"}")) + "]}";
			typeof(TutorialManager).GetField("TutorialJSon", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(m, SimpleJSON.JSON.Parse(bank));
			// Cleared so the final combohints:enable step can be seen setting it.
			TutorialManager.forceHighlighting = false;

			m.CheckForTutorials("init");
			Wait(2f);
			Assert.Equal("HELLO", anim.speechlabel.text);
			// The rotator starts unlocked; only the cube:rotator:lock step turns swiping off.
			Assert.True(rot.allowSwipe);
			Tap();
			Wait(0.3f);
			Assert.False(rot.allowSwipe);
			Tap(); // within a second of the command: not counted
			Wait(1f);
			Assert.False(anim.hand.IsPlaying("tutorial_tap"));
			// This third tap comes after the one-second window, so it ends the lock step, and
			// hint:tap starts the hand's tap animation.
			Tap();
			Wait(0.3f);
			Assert.True(anim.hand.IsPlaying("tutorial_tap"));
			Wait(1f);
			Assert.False(rot.allowSwipe);
			// Raising the score meets the LegalCombo wait in this test. The flow then plays the
			// thumb and runs the unlock step.
			Logic.mainLogic.score += 300;
			Wait(0.3f);
			Assert.True(anim.hand.IsPlaying("tutorial_thumb"));
			Assert.True(rot.allowSwipe);
			Wait(1f);
			Assert.Equal("HELLO", anim.speechlabel.text);
			// Setting rotating meets the Swipe wait, which moves the flow on to the right-side
			// speech.
			rot.rotating = true;
			Wait(0.3f);
			Assert.Equal("BYE", anim.speechlabel.text);
			Wait(1.2f); // 1.5 s for the speech, then 0.5 s
			Assert.False(TutorialManager.forceHighlighting);
			Wait(1f);
			Assert.True(TutorialManager.forceHighlighting);
		}

		[Fact]
		public void KeyedTutorialShowsItsInstructionsInOrderWhilePausedAndIsNotShownAgain()
		{
			NGUIManager.instance = null;
			EngineHost.RegisterAsset("Amadeus50", () => new Font());
			Add("HUD_Camera", typeof(Camera));
			Add("MiniMessage", typeof(UIAnchor), typeof(MiniMessage));
			Rotator rot = NewRotator();
			NewManager();
			// Saved as not played, so PlayTutorial runs it.
			PlayerPrefs.SetInt("Two", 0);
			TutorialManager.tutorials["Two"] = new Tutorial(new[] { "FIRST", "SECOND" });
			// Set to PLAY so the switch to PAUSE while the tutorial shows, and back afterwards,
			// can be seen.
			GameStateManager.state = GameState.PLAY;

			TutorialManager.PlayTutorial("Two");
			Wait(0.3f);
			TextMesh text = GameObject.Find("Tutorial Text").GetComponent<TextMesh>();
			Assert.Equal("FIRST", text.text);
			Assert.Equal(GameState.PAUSE, GameStateManager.state);
			Wait(1f);
			// The text does not advance on its own; only a key press moves to the next
			// instruction.
			Assert.Equal("FIRST", text.text);
			Key();
			Assert.Equal("SECOND", text.text);
			Object.Destroy(rot.gameObject); // no cube here for the unpause to look at
			Key();
			Assert.Equal(string.Empty, text.text);
			Assert.False(TutorialManager.isPlaying);
			Assert.True(TutorialManager.HasPlayed("Two"));
			Assert.Equal(1, PlayerPrefs.GetInt("Two"));
			Assert.Equal(GameState.PLAY, GameStateManager.state);
			// The key is now saved, so a second request neither plays nor pauses.
			TutorialManager.PlayTutorial("Two");
			Wait(0.3f);
			Assert.False(TutorialManager.isPlaying);
			Assert.Equal(GameState.PLAY, GameStateManager.state);
		}

		[Theory]
		[InlineData(0, false)]
		[InlineData(1, true)]
		public void SwipeTutorialSavedAsPlayedIsLeftOut(int saved, bool played)
		{
			PlayerPrefs.SetInt("Swipe", saved);
			NewManager();
			Assert.Equal(played, TutorialManager.HasPlayed("Swipe"));
			// A key with no tutorial counts as played, so nothing is ever shown for it.
			Assert.True(TutorialManager.HasPlayed("NoSuchTutorial"));
		}

		[Fact]
		public void AnimatedPanelShowsForItsKeyShowsOkMidLoopAndOkStopsTheLoop()
		{
			Add("HUD_Camera", typeof(Camera));
			Add("UI Camera", typeof(Camera), typeof(UICamera));
			// The animated panel's prefab is placed under the NGUI object; after OK, that object
			// has no children left.
			EngineHost.RegisterPrefab("Tutorial/Tutorial_1_2_tapping", () => new GameObject("Tutorial_1_2_tapping"));
			GameObject ngui = Child(root, "NGUI");
			ngui.SetActive(false);
			NGUIManager.instance = ngui.AddComponent<NGUIManager>();
			NewManager();
			GameObject bubble = Child(root, "SpeechBubble");
			GameObject yeller = Child(bubble, "Yeller");
			UIButton ok = Child(bubble, "Button").AddComponent<UIButton>();
			GameObject panel = Child(bubble, "InGameTutorial");
			panel.AddComponent<UITexture>();
			UITextureAnimator frames = panel.AddComponent<UITextureAnimator>();
			// Empty, so no texture is needed; frames are counted through framesplayed only.
			frames.sprites = new Texture2D[0];
			UILabel banner = Child(panel, "SideYeller/BG - Box/Body").AddComponent<UILabel>();
			InGameTutorial t = panel.AddComponent<InGameTutorial>();
			t.OKButton = ok;

			t.DisplayTutorial("TUTORIAL_SPEECH_L1_02_ANIM", false);
			Assert.True(panel.activeSelf);
			Assert.False(yeller.activeSelf);
			Assert.Equal(LocalizationManager.GetFromKey("TUTORIAL_BANNER_L1_01"), banner.text);
			Assert.False(ok.gameObject.activeSelf);
			// OK stays hidden during the first part of the loop and only appears after the third
			// second.
			Wait(2f);
			Assert.False(ok.gameObject.activeSelf);
			Wait(1f);
			Assert.True(ok.gameObject.activeSelf);
			Assert.Equal(2, frames.framesplayed);
			// After the click the frame count stays at 2 and the click handler is cleared, so the
			// loop has stopped.
			UICamera.Click(ok.gameObject);
			Wait(3f);
			Assert.Equal(2, frames.framesplayed);
			Assert.Equal(0, ngui.transform.childCount);
			Assert.Null(ok.simpleClick);

			// A plain key shows the yeller and hides the animated panel.
			t.DisplayTutorial("TUTORIAL_SWIPE");
			Assert.True(yeller.activeSelf);
			Assert.False(panel.activeSelf);
			// Reset so later tests do not reach this test's NGUI object after the root is
			// destroyed.
			NGUIManager.instance = null;
		}

		// The overclocker's charge page loads three frames; OK pressed while the cycle's charge is granted takes it back.
		[Fact]
		public void OverclockerPageHasItsFramesAndOkTakesBackTheTutorialCharge()
		{
			Add("HUD_Camera", typeof(Camera));
			Add("UI Camera", typeof(Camera), typeof(UICamera));
			EngineHost.RegisterPrefab("Effects/ChargeBolt2D", () => new GameObject("ChargeBolt2D"));
			EngineHost.RegisterPrefab("Tutorial/Tutorial_1_2_tapping", () =>
			{
				GameObject g = new GameObject("Tutorial_1_2_tapping", typeof(UITexture));
				// The prefab's animator holds one null texture, so a null frame on the page would
				// mean the page's own frames were never loaded.
				g.AddComponent<UITextureAnimator>().sprites = new Texture2D[1];
				return g;
			});
			NewManager();
			NGUIManager.instance = Add("NGUI").AddComponent<NGUIManager>();
			GameObject off = Child(root, "off");
			off.SetActive(false);
			MenuManager.mainMenuManager = off.AddComponent<MenuManager>();
			MenuManager.mainMenuManager.menuState = (int)MenuManager.States.Game;
			TalbeniaHandler.mainHandler = off.AddComponent<TalbeniaHandler>();
			TalbeniaHandler.mainHandler.hireSlots = new GameObject[4];
			// Slot index 2 matches the character's hireSlotIndex, so the charge effects have a
			// slot object to aim at.
			TalbeniaHandler.mainHandler.hireSlots[2] = Add("Slot 2", typeof(UIPanel));
			ParticleEffectManager._instance = Add("Effects").AddComponent<ParticleEffectManager>();
			ParticleEffectManager._instance.gainChargeParticleSystems = new ParticleSystem[4];
			Talbenia oc = new Talbenia { CharacterKey = "oc", talbeniaClass = "clock", loveColor = 2, chargeCap_base = 60, chargePerBlock = 1,
				hireSlotIndex = 2, abilityDuration = 2, artContainer = new TalbeniaStatesContainer() };
			// The only hired character, in the clock class's slot.
			TalbeniaHandler.talbeniaSlotHired = new Talbenia[] { null, null, oc, null };
			TalbeniaManager.TalbeniaCollection = new System.Collections.Generic.Dictionary<string, Talbenia> { ["oc"] = oc };
			ChargeCharacter.chargeActivation["clock"] = false;
			AudioSystem.playSFX = false;
			GameObject bubble = Add("SpeechBubble", typeof(UIPanel));
			Child(bubble, "Yeller");
			UIButton ok = Child(bubble, "Button").AddComponent<UIButton>();
			GameObject panel = Child(bubble, "InGameTutorial");
			panel.AddComponent<UITexture>();
			UITextureAnimator frames = panel.AddComponent<UITextureAnimator>();
			Child(panel, "SideYeller/BG - Box/Body").AddComponent<UILabel>();
			InGameTutorial t = panel.AddComponent<InGameTutorial>();
			t.OKButton = ok;

			t.DisplayTutorial("TUTORIAL_SPEECH_L6_ANIM");
			Assert.All(frames.sprites, Assert.NotNull);
			Wait(3f); // granted at 1.5 s, OK shown at 2.5 s, taken back at 3.5 s
			Assert.Equal(5, oc.charge);
			UICamera.Click(ok.gameObject);
			// The charge is only taken back on the character's next passive update, so one is run
			// by hand.
			oc.PassiveUpdate(); // as the handler runs it each frame in play
			Assert.Equal(0, oc.charge);
			NGUIManager.instance = null;
		}

		// A flow asked for with no level active follows the last level's key, and a turn trigger of another key stops no flow.
		[Fact]
		public void FlowRunsForTheRememberedLevelAndOnlyItsOwnTurnTriggerStopsIt()
		{
			TutorialManager m = NewManager();
			// Each row is a trigger key, an event type, its wait and an EventVarY value. The two
			// "map" rows form the flow; the other two keys exist only to be triggered.
			string[][] nodes = { new[] { "map", "spotlight:on", "wait:1000", "0" }, new[] { "map", "combohints:enable", "", "0" },
				new[] { "notused:a", "spotlight:on", "", "5" }, new[] { "notused:b", "spotlight:on", "", "3" } };
			string bank = "{\"data\":[" + string.Join(",", nodes.Select(n => "{\"Level\":\"T\",\"TriggerKey\":\"" + n[0] + "\",\"EventType\":\""
				+ n[1] + "\",\"TextID\":\"\",\"EventVarX\":\"\",\"EventVarY\":" + n[3] + ",\"Delay_(ms)\":0,\"ActionReqd\":\"" + n[2] + "\"}")) + "]}";
			typeof(TutorialManager).GetField("TutorialJSon", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(m, SimpleJSON.JSON.Parse(bank));
			TutorialManager.forceHighlighting = false;
			LevelManager.activeLevel = new MapNode { levelNumberBadge = "T" };
			m.CheckForTutorials("map"); // no tutorial found yet: only the level is remembered
			LevelManager.activeLevel = null;
			// Forced so the second request runs the flow for the remembered level "T", although no
			// level is active now.
			m.tutorialFound = true;
			GameModeManager.turnsLeft = 5;

			m.CheckForTutorials("map");
			Wait(0.3f);
			// Another key's trigger arrives during the 1000 ms wait. With 1.5 s waited in all, the
			// flow still reaches combohints:enable.
			m.CheckForTutorials("notused:b");
			Wait(1.2f);
			Assert.True(TutorialManager.forceHighlighting);
		}

		// The spotlight keeps a point it was set to and, with no rect yet, draws no rect.
		[Fact]
		public void SpotlightKeepsItsPointAndDrawsNoRectBeforeOneIsGiven()
		{
			Add("HUD_Camera", typeof(Camera));
			EngineHost.RegisterPrefab("TutorialSpotlight", () => new GameObject("TutorialSpotlight", typeof(MeshRenderer), typeof(TutorialSpotlight)));
			TutorialSpotlight.Apply();
			Material mat = TutorialSpotlight.Instance.renderer.material;
			Wait(0.1f);
			// Finite scale and offset before any rect is given show that nothing was drawn from an
			// unset rect.
			Assert.True(float.IsFinite(mat.mainTextureScale.x) && float.IsFinite(mat.mainTextureOffset.x));
			TutorialSpotlight.HighlightRect(new Rect(100, 100, 200, 200));
			Wait(0.1f);
			// The point is set after a rect; unchanged values on the following frames show the
			// point is kept and not replaced by the rect.
			TutorialSpotlight.HighlightPoint(new Vector2(0.5f, 0.5f));
			Vector2 scale = mat.mainTextureScale, offset = mat.mainTextureOffset;
			Wait(0.1f);
			Assert.Equal(scale, mat.mainTextureScale);
			Assert.Equal(offset, mat.mainTextureOffset);
		}

		// The swing starts from the rest rotation; disabled midway and enabled again, it starts over and ends at rest.
		[Fact]
		public void PlayfulMotionSwingsFromItsRestPoseAndEndsThereAfterARestart()
		{
			GameObject g = Child(root, "toy");
			g.SetActive(false);
			Quaternion rest = Quaternion.Euler(0, 90, 0);
			g.transform.localRotation = rest;
			// Sums the angles of the forward and up axes away from rest, so it is 0 only at the
			// rest rotation and grows with any turn.
			float Turned() => Vector3.Angle(rest * Vector3.forward, g.transform.localRotation * Vector3.forward)
				+ Vector3.Angle(rest * Vector3.up, g.transform.localRotation * Vector3.up);
			PlayfulMotion p = g.AddComponent<PlayfulMotion>();
			p.heightCurve = new AnimationCurve();
			p.loop = false;
			p.timeForOneCycle = 1;
			g.SetActive(true);
			EngineHost.Frame();
			// After the first frame the swing has barely left its rest pose.
			Assert.InRange(Turned(), 0f, 20f);
			Wait(0.3f);
			g.SetActive(false);
			// Disabling and enabling midway restarts the swing. With a one-second cycle and no
			// loop, two seconds later it has finished at rest.
			g.SetActive(true);
			Wait(2f);
			Assert.False(p.IsAnimated);
			Assert.InRange(g.transform.localPosition.magnitude, 0f, 0.001f);
			Assert.InRange(Turned(), 0f, 0.1f);
		}

		// Five materials at five a second: each shown in turn over a second.
		[Fact]
		public void MaterialAnimatorShowsItsMaterialsAtItsFrameRate()
		{
			MaterialAnimator a = Add("frames", typeof(MeshRenderer)).AddComponent<MaterialAnimator>();
			a.materials = Enumerable.Range(0, 5).Select(i => new Material(Shader.Find("Default"))).ToArray();
			var shown = new System.Collections.Generic.List<Material>();
			for (float s = 0; s < 1f; s += EngineHost.FrameTime)
			{
				EngineHost.Frame();
				// Records each change of material, so a material held over several frames counts
				// once.
				if (shown.LastOrDefault() != a.renderer.sharedMaterial) shown.Add(a.renderer.sharedMaterial);
			}
			Assert.Equal(5, shown.Distinct().Count());
			// Six entries are allowed when the first material comes round again before the second
			// ends.
			Assert.InRange(shown.Count, 5, 6);
		}

		// A HUD effect with opacity and rotation curves applies both.
		[Fact]
		public void HudEffectFadesAndTurnsAlongItsCurves()
		{
			HUDEffect e = Add("effect", typeof(MeshRenderer)).AddComponent<HUDEffect>();
			e.opacity = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
			e.rotation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 90));
			// Halfway along both curves: opacity near 0.5 in the colour's alpha and a turn near 45
			// degrees.
			Wait(0.5f);
			Assert.InRange(e.renderer.material.GetColor("_HueShift").a, 0.4f, 0.6f);
			Assert.InRange(e.transform.eulerAngles.z, 40f, 50f);
		}

		static void Tap()
		{
			EngineHost.TouchDown(0, new Vector2(10, 10));
			// Down and up fall on separate frames so each is seen as its own touch event.
			EngineHost.Frame();
			EngineHost.TouchUp(0);
			EngineHost.Frame();
		}

		static void Key()
		{
			EngineHost.PressKey(KeyCode.Space);
			// Space is the key the tutorial advances on here; the wait lets the next text appear
			// before the caller checks it.
			Wait(0.2f);
		}

		GameObject Add(string name, params Type[] types)
		{
			GameObject g = Child(root, name);
			foreach (Type t in types) g.AddComponent(t);
			return g;
		}

		TutorialManager NewManager()
		{
			TutorialManager m = Add("TutorialManager").AddComponent<TutorialManager>();
			// One frame lets the manager start up; stopping its coroutines afterwards leaves tests
			// free to write the bank by reflection.
			EngineHost.Frame();
			m.StopAllCoroutines(); // no bank download here
			return m;
		}

		Rotator NewRotator()
		{
			Rotator r = Add("Rotator").AddComponent<Rotator>();
			r.gameObject.SetActive(false); // only its state is read: no touch handling
			return r;
		}

		TutorialAnimationManager NewAnimations()
		{
			GameObject g = Child(root, "Tutorial Animations");
			// Inactive while its fields are filled, so when it wakes on SetActive(true) it already
			// sees them.
			g.SetActive(false);
			TutorialAnimationManager t = g.AddComponent<TutorialAnimationManager>();
			t.architect = Child(g, "Architect").AddComponent<Animation>();
			t.architectAnchor = t.architect.gameObject.AddComponent<UIAnchor>();
			t.speechlabel = Child(g, "Speech").AddComponent<UILabel>();
			t.hand = Child(g, "Hand").AddComponent<Animation>();
			t.handAnchor = t.hand.gameObject.AddComponent<UIAnchor>();
			t.hintAnchor = Child(g, "Hint").AddComponent<UIAnchor>();
			t.bigHintAnchor = Child(g, "BigHint").AddComponent<UIAnchor>();
			t.swipe = Child(g, "Swipe").AddComponent<Animation>();
			g.SetActive(true);
			return t;
		}
	}
}
