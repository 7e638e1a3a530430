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
		readonly GameObject root = new GameObject("tutorial test");

		public TutorialTests()
		{
			FreshPrefs();
		}

		public void Dispose()
		{
			Object.Destroy(root);
			EngineHost.Frame();
		}

		[Fact]
		public void LevelOneTutorialRunsItsStepsInOrderAndTheSwipeTutorialShowsOnce()
		{
			var run = new HostRun();
			string o = run.Run("wait 8\ntap TitleCube\nwait 6\nscreen\ntap 320 1050\nwait 2\nswipe 100 568 500 568\nwait 4\nscreen\n"
				+ "tap 320 568\nwait 2\nscreen\ntap 320 1050\nwait 2\nswipe 100 568 500 568\nwait 2\nscreen\n"
				+ "click Button\nwait 1\nswipe 100 568 500 568\nwait 2\nprefs");
			string[] steps = { "twistbutton:hide", "cube:rotator:lock", "speech:left", "goaldisplay:show", "cube:forcecombo:front",
				"hint:tap", "speech:right", "twistbutton:show", "cube:rotator:unlock", "hintimage:show", "hintimage:hide" };
			int[] at = steps.Select(s => o.IndexOf("GA event: level1:" + s + "\n")).ToArray();
			Assert.All(at, i => Assert.True(i > 0));
			Assert.Equal(at.OrderBy(i => i), at);
			int Cmd(string c, int n = 1) { int i = -1; for (int k = 0; k < n; k++) i = o.IndexOf("> " + c, i + 1); return i; }
			// each wait: the tap, the combination, the tap, the swipe
			Assert.InRange(at[3], Cmd("tap 320 1050"), Cmd("swipe 100 568 500 568"));
			Assert.InRange(at[6], Cmd("tap 320 568"), Cmd("tap 320 1050", 2));
			Assert.InRange(at[7], Cmd("tap 320 1050", 2), Cmd("swipe 100 568 500 568", 2));
			Assert.InRange(at[10], Cmd("swipe 100 568 500 568", 2), Cmd("screen", 4));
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
			string[][] steps = { new[] { "speech:left", "HELLO", "TapAnywhere" }, new[] { "cube:rotator:lock", "", "TapAnywhere" },
				new[] { "hint:tap", "", "LegalCombo" }, new[] { "cube:rotator:unlock", "", "Swipe" }, new[] { "speech:right", "BYE", "wait:500" },
				new[] { "combohints:enable", "", "" } };
			string bank = "{\"data\":[" + string.Join(",", steps.Select(s => "{\"Level\":\"T\",\"TriggerKey\":\"init\",\"EventType\":\"" + s[0]
				+ "\",\"TextID\":\"" + s[1] + "\",\"EventVarX\":\"\",\"EventVarY\":0,\"Delay_(ms)\":0,\"ActionReqd\":\"" + s[2] + "\"}")) + "]}";
			typeof(TutorialManager).GetField("TutorialJSon", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(m, SimpleJSON.JSON.Parse(bank));
			TutorialManager.forceHighlighting = false;

			m.CheckForTutorials("init");
			Wait(2f);
			Assert.Equal("HELLO", anim.speechlabel.text);
			Assert.True(rot.allowSwipe);
			Tap();
			Wait(0.3f);
			Assert.False(rot.allowSwipe);
			Tap(); // within a second of the command: not counted
			Wait(1f);
			Assert.False(anim.hand.IsPlaying("tutorial_tap"));
			Tap();
			Wait(0.3f);
			Assert.True(anim.hand.IsPlaying("tutorial_tap"));
			Wait(1f);
			Assert.False(rot.allowSwipe);
			Logic.mainLogic.score += 300;
			Wait(0.3f);
			Assert.True(anim.hand.IsPlaying("tutorial_thumb"));
			Assert.True(rot.allowSwipe);
			Wait(1f);
			Assert.Equal("HELLO", anim.speechlabel.text);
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
			PlayerPrefs.SetInt("Two", 0);
			TutorialManager.tutorials["Two"] = new Tutorial(new[] { "FIRST", "SECOND" });
			GameStateManager.state = GameState.PLAY;

			TutorialManager.PlayTutorial("Two");
			Wait(0.3f);
			TextMesh text = GameObject.Find("Tutorial Text").GetComponent<TextMesh>();
			Assert.Equal("FIRST", text.text);
			Assert.Equal(GameState.PAUSE, GameStateManager.state);
			Wait(1f);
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
			Assert.True(TutorialManager.HasPlayed("NoSuchTutorial"));
		}

		[Fact]
		public void AnimatedPanelShowsForItsKeyShowsOkMidLoopAndOkStopsTheLoop()
		{
			Add("HUD_Camera", typeof(Camera));
			Add("UI Camera", typeof(Camera), typeof(UICamera));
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
			frames.sprites = new Texture2D[0];
			UILabel banner = Child(panel, "SideYeller/BG - Box/Body").AddComponent<UILabel>();
			InGameTutorial t = panel.AddComponent<InGameTutorial>();
			t.OKButton = ok;

			t.DisplayTutorial("TUTORIAL_SPEECH_L1_02_ANIM", false);
			Assert.True(panel.activeSelf);
			Assert.False(yeller.activeSelf);
			Assert.Equal(LocalizationManager.GetFromKey("TUTORIAL_BANNER_L1_01"), banner.text);
			Assert.False(ok.gameObject.activeSelf);
			Wait(2f);
			Assert.False(ok.gameObject.activeSelf);
			Wait(1f);
			Assert.True(ok.gameObject.activeSelf);
			Assert.Equal(2, frames.framesplayed);
			UICamera.Click(ok.gameObject);
			Wait(3f);
			Assert.Equal(2, frames.framesplayed);
			Assert.Equal(0, ngui.transform.childCount);
			Assert.Null(ok.simpleClick);

			t.DisplayTutorial("TUTORIAL_SWIPE");
			Assert.True(yeller.activeSelf);
			Assert.False(panel.activeSelf);
			NGUIManager.instance = null;
		}

		static void Wait(float seconds)
		{
			for (float s = 0; s < seconds; s += EngineHost.FrameTime) EngineHost.Frame();
		}

		static void Tap()
		{
			EngineHost.TouchDown(0, new Vector2(10, 10));
			EngineHost.Frame();
			EngineHost.TouchUp(0);
			EngineHost.Frame();
		}

		static void Key()
		{
			EngineHost.PressKey(KeyCode.Space);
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
