using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J6: level modes and second goals.
	public class ModeTests
	{
		// A returning player who has scored every level up to level 11 and opened the friend gate, so any of these nodes
		// can be entered; each plays with the map's forced team (level 1's); the character level's character was handed
		// over (and is still locked).
		static HostRun Progressed()
		{
			var run = new HostRun();
			var prefs = new StringBuilder("int\tlives\t5\nint\tgatekey_1_3\t1\nint\tqooblevel_02_E_RED\t0\n");
			foreach (string badge in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "gift:9", "unlock:02ERED", "11" })
				prefs.Append("int\tlevelscore:" + badge + ":points\t5000\n");
			run.Seed(prefs.ToString());
			return run;
		}

		// Enters map node `node` through its pre-level screens (a tap goes on past a level's opening tip), then plays
		// rounds: three times a tap on each block of the front face, a turn of the cube (the first turn shows the swipe
		// tip, closed) and `extra`; then a look at the screen.
		static string Play(int node, int rounds, string extra)
		{
			var s = new StringBuilder("wait 8\ntap TitleCube\nwait 4\nclick World 0/" + node + "\nwait 2\nclick Play\nwait 4\n"
				+ "click StartButton\nwait 0.5\nscreen\nwait 3\nscreen\ntap 320 568\nwait 0.5\nscreen\n");
			for (int r = 0; r < rounds; r++)
			{
				for (int turn = 0; turn < 3; turn++)
				{
					foreach (int x in new[] { 62, 320, 578 })
						foreach (int y in new[] { 310, 568, 826 })
							s.Append("tap " + x + " " + y + "\n");
					s.Append(turn % 2 == 0 ? "swipe 200 568 440 568 0.2\n" : "swipe 320 450 320 700 0.2\n");
					s.Append("wait 0.8\nclick SpeechBubble/Button\n" + extra.Replace("|", "\n") + "\n");
				}
				s.Append("wait 0.3\nscreen\n");
			}
			return s.ToString();
		}

		// a tap on each character of the team: a full one uses its power (the orange one's puts coins on the blocks)
		const string Powers = "tap Slot 0|tap Slot 1|tap Slot 2|tap Slot 3";
		// a tap on a bug of the bug minigame (a popped bug block lets one out), and again: a caught bug counts once; a look
		const string Bugs = "click BugMinigame(Clone)|wait 0.3|click BugMinigame(Clone)|screen";
		// a look, then shorter, slower swipes, each followed by a tap on each block and a look: a quarter turn sideways and one
		// upwards, so every face comes to the front (the turns above are half turns)
		const string FaceTaps = "tap 62 310|tap 320 310|tap 578 310|tap 62 568|tap 320 568|tap 578 568|tap 62 826|tap 320 826|tap 578 826|";
		const string Quarters = "screen|swipe 250 568 390 568 0.5|wait 0.8|" + FaceTaps + "screen|swipe 320 500 320 640 0.5|wait 0.8|"
			+ FaceTaps + "screen";

		// A won character level hands its character over once, back on the map: the unlock screen shows it and it is saved.
		[Fact]
		public void WonCharacterLevelUnlocksItsCharacterOnceOnTheMap()
		{
			var run = new HostRun();
			run.Seed("int\tlevelscore:unlock:02ERED:points\t5000\n");
			string first = run.Run("wait 8\ntap TitleCube\nwait 4\nscreen\nclick Close\nwait 2");
			Assert.Contains("[screen] open Screen - Character unlocked", first);
			Assert.Contains("Screen - Character unlocked/charPortrait: 02_E_RED", first);
			Assert.Contains("qooblevel_02_E_RED\t1", run.Prefs());
			string second = run.Run("wait 8\ntap TitleCube\nwait 4");
			Assert.DoesNotContain("Character unlocked", second);
		}

		// Each level of the world map: its goal banner, then the HUD lines expected in this order as it is played
		// (the goal meter counting what the mode counts up to done, or the moves counting down). A second goal done
		// before the score goal shows the score goal still due (1500).
		[Theory]
		[InlineData(6, 8, Quarters, "Pop 12 blue blocks!", "Meter: 0/12", @"Meter: [1-9]/12", "Meter: Done!")]
		[InlineData(7, 16, Bugs, "Catch 3 bugs!", "Meter: 0/3", "Meter: 1/3", "Meter: 2/3", "Meter: (Done!|1500)")]
		[InlineData(1, 8, Powers, "Collect 3 coins!", "Meter: 0/3", @"Coins: [1-9]", "Meter: Done!")]
		[InlineData(3, 10, Powers, "Use character powers 2 times!", "Meter: 0/2", "Meter: 1/2", "Meter: Done!")]
		[InlineData(4, 1, "", "Solve 2 cryptoglyphs!", "Meter: 0/2")]
		[InlineData(8, 1, "", "Score as many stars as you can!", "Timer: 25", @"Timer: 2[0-4]\b")]
		[InlineData(9, 1, "", "Reach the score goal!", "Meter: 1500", @"Timer: 5\d\b")]
		public void LevelShowsItsGoalAndCountsIt(int node, int rounds, string extra, string banner, params string[] hud)
		{
			string o = Progressed().Run(Play(node, rounds, extra));
			Assert.Contains("LevelGoalHint/Hint: " + banner, o);
			int at = o.IndexOf("LevelGoalHint/Hint: ");
			foreach (string line in hud)
			{
				Match m = new Regex(line).Match(o, at);
				Assert.True(m.Success, "no '" + line + "' after position " + at + " in:\n" + o);
				at = m.Index + m.Length;
			}
			Assert.DoesNotContain("Exception", o);
		}

		// The HUD meter counts the mode's own counter (coins for Coingain, targetPopped for the others) against its
		// goal; reaching it, or a level without a second goal, marks the goal done and shows the score goal still due.
		[Theory]
		[InlineData(LevelModes.Coingain, 2, "2/3", false)]
		[InlineData(LevelModes.Coingain, 3, "100", true)]
		[InlineData(LevelModes.UseChar, 1, "1/2", false)]
		[InlineData(LevelModes.Crypto, 2, "100", true)]
		[InlineData(LevelModes.Bug, 2, "2/3", false)]
		[InlineData(LevelModes.Pop, 11, "11/12", false)]
		[InlineData(LevelModes.Pop, 12, "100", true)]
		[InlineData(LevelModes.Star, 0, "100", true)]
		public void MeterCountsTheModesCounterToItsGoal(LevelModes mode, int counted, string meter, bool done)
		{
			MapNode node = new MapNode { levelMode = mode, completionScoreGoal = 100 };
			node.completionScoreTwoStar = 200;
			node.completionScoreThreeStar = 300;
			if (mode == LevelModes.Coingain) node.secondGoalCoinsAmount = 3;
			if (mode == LevelModes.UseChar) { node.secondGoalActivation = "any"; node.secondGoalActivationCount = 2; }
			if (mode == LevelModes.Crypto) node.secondGoalCryptoglyphs = 2;
			if (mode == LevelModes.Bug) node.secondGoalBugsToHunt = 3;
			if (mode == LevelModes.Pop) { node.secondGoalPopAmount = 12; node.secondGoalPopColor = CrushColors.Blue; }
			LevelManager.activeLevel = node;
			NGUIManager.instance = null;

			GameObject go = new GameObject("hud");
			go.SetActive(false);
			HudCommander hud = go.AddComponent<HudCommander>();
			hud.score = Child(go, "Score").AddComponent<UILabel>();
			hud.coins = Child(go, "Coins").AddComponent<UILabel>();
			hud.secondGoalMeter = Child(go, "Meter").AddComponent<UILabel>();
			hud.secondGoalField = new GameObject("SecondGoal");
			Child(hud.secondGoalField, "GoalImage").AddComponent<UITexture>();
			hud.stars = new[] { Child(go, "1").AddComponent<UITexture>(), Child(go, "2").AddComponent<UITexture>(), Child(go, "3").AddComponent<UITexture>() };
			hud.levelGoalIcons = new Texture[18];
			GameTimer.mainTimer = go.AddComponent<GameTimer>();
			Logic.mainLogic = go.AddComponent<Logic>();
			// the other counter is high, so a mode counting the wrong one shows it
			Logic.mainLogic.lastLevelChipCoinsCollected = mode == LevelModes.Coingain ? counted : 99;
			Logic.targetPopped = mode == LevelModes.Coingain ? 99 : counted;
			HudCommander.currentLevelGoalCompleted = false;
			TutorialManager.ignoreGoaldetection = false;
			GameStateManager.state = GameState.PAUSE;

			hud.Update();

			Assert.Equal(meter, hud.secondGoalMeter.text);
			Assert.Equal(done, HudCommander.currentLevelGoalCompleted);
		}

		// Only a turn-based level spends a move on a tap that pops.
		[Theory]
		[InlineData(LevelLimits.Turnbased, 4)]
		[InlineData(LevelLimits.Timelimit, 5)]
		public void TapSpendsAMoveOnlyOnTurnBasedLevels(LevelLimits limit, int left)
		{
			GameModeManager.node = new MapNode { levelLimit = limit };
			GameModeManager.turnsLeft = 5;
			GameModeManager.turnOffKaiBonusModeIndex = -1;
			TalbeniaHandler.talbeniaSlotHired = new Talbenia[4];
			GameObject go = new GameObject("tutorials");
			go.SetActive(false);
			TutorialManager.mainManager = go.AddComponent<TutorialManager>();
			TutorialManager.mainManager.tutorialFound = false;

			new GameModeManager().tapAction();

			Assert.Equal(left, GameModeManager.turnsLeft);
		}

		// A glyph in the crypto dock is solved, and counted, once each of its cells is popped in the glyph's colour.
		[Theory]
		[InlineData(true, 1)]
		[InlineData(false, 0)]
		public void GlyphCountsWhenItsCellsArePoppedInItsColour(bool glyphColour, int solved)
		{
			GameModeManager.node = new MapNode { levelMode = LevelModes.Crypto, secondGoalCryptoglyphs = 2 };
			LevelManager.activeLevel = GameModeManager.node;
			Logic.targetPopped = 0;
			TalbeniaHandler.talbeniaSlotHired = new Talbenia[4];
			GameObject off = new GameObject("crypto");
			off.SetActive(false);
			TalbeniaHandler.mainHandler = off.AddComponent<TalbeniaHandler>();
			CryptoCubeOverlay._instance = off.AddComponent<CryptoCubeOverlay>();
			CryptoCubeOverlay._instance.glassPanels = new List<GameObject>();
			for (int i = 0; i < 9; i++) CryptoCubeOverlay._instance.glassPanels.Add(new GameObject("panel"));
			ParticleEffectManager.cryptoGlassPanelEffectStatic = new GameObject("glass");
			ParticleEffectManager.cryptoGlassPanelEffectStatic.AddComponent<ParticleSystem>();
			ParticleEffectManager.cryptoHUDEffectStatic = new GameObject("burst");
			ParticleEffectManager.cryptoHUDEffectStatic.AddComponent<ParticleSystem>();
			ParticleEffectManager.cryptoHUDEffectStatic.AddComponent<MeshRenderer>();
			GameObject glyph = new GameObject("glyph");
			glyph.SetActive(false);
			glyph.AddComponent<UITexture>();
			CryptoblockRenderer cells = glyph.AddComponent<CryptoblockRenderer>();
			cells.blocks = new UITexture[9];
			for (int i = 0; i < 9; i++) cells.blocks[i] = Child(glyph, "cell").AddComponent<UITexture>();
			GameObject go = new GameObject("dock");
			go.AddComponent<UIGrid>();
			CryptoModeDock dock = go.AddComponent<CryptoModeDock>();
			dock.blockMapPrefab = glyph;
			dock.cellTexturesDone = new List<Texture>();
			dock.cellTexturesUndone = new List<Texture>();
			for (int i = 0; i < 7; i++)
			{
				dock.cellTexturesDone.Add(new Texture2D(1, 1));
				dock.cellTexturesUndone.Add(new Texture2D(1, 1));
			}
			dock.CleanCryptoDock();
			dock.spawnNewBlock();
			dock.spawnNewBlock();

			CryptoblockRenderer current = CryptoModeDock.currentBlock;
			int colour = glyphColour ? current.cryptoColor : current.cryptoColor == 0 ? 1 : 0;
			foreach (Vector2 cell in new List<Vector2>(current.cryptoMap.Keys))
				new GameModeManager().blockPopped(colour, cell);

			Assert.Equal(solved, Logic.targetPopped);
			Assert.Equal(glyphColour, CryptoModeDock.currentBlock != current);
		}
	}
}
