using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J4: playing a level; J5: its end (win, more time, fail).
	public class PlayTests
	{
		const string Title = "wait 8\ntap TitleCube\nwait 6\n";
		// level 1's tutorial asks for a tap anywhere before the goal banner and the countdown
		const string Level1 = Title + "tap 320 100\n";
		// level 2 from the map: the pre-level screen, team selection, its tutorial tap, then idle long enough for the hint
		const string Level2 = Title + "click World 0/1\nwait 3\nclick Play\nwait 5\nclick StartButton\nwait 8\ntap 320 100\nwait 8\nscreen\n";

		[Fact]
		public void LevelCountsDownScoresTapsHintsPausesAndTurns()
		{
			var run = new HostRun();
			string countdown = string.Concat(Enumerable.Repeat("wait 0.4\nscreen\n", 12));
			string[] s = Screens(run.Run(Level1 + "screen\n" + countdown + "tap 62 826\nwait 1\nscreen\nwait 2.5\nscreen\n"
				+ "click PauseButton\nwait 5\nscreen\nclick Resume\nwait 0.5\nscreen\ntap 320 568\nwait 0.5\nscreen\nwait 20"));
			Assert.Contains("[cube] 27 blocks", s[0]);
			Assert.Equal(9, Regex.Matches(s[0], @"\[block\]").Count);
			// the countdown (READY, then GO) after the goal banner, with the HUD's score and time
			int ready = Array.FindIndex(s, 1, x => x.Contains("Flash 0: READY"));
			Assert.True(ready > 0, string.Join("", s.Take(13)));
			Assert.Contains("ScorePanel/Score: 0", s[ready]);
			Assert.Contains("Timer: 60", s[ready]);
			int go = Array.FindIndex(s, ready, x => x.Contains("Flash 0: GO!"));
			Assert.InRange(go, ready + 1, 12);
			Assert.DoesNotContain("(hint)", s[go]);
			s = s.Skip(13).ToArray();
			// a lone block scores nothing; three idle seconds later the linked blocks glow
			Assert.Contains("[state] score 0,", s[0]);
			Assert.DoesNotContain("(hint)", s[0]);
			Assert.Contains("(hint)", s[1]);
			int before = Number(s[1], @"Timer: (\d+)");
			Assert.Contains("active: Screen - Pause", s[2]);
			int paused = Number(s[2], @"Timer: (\d+)");
			Assert.Contains("active: (none)", s[3]);
			int resumed = Number(s[3], @"Timer: (\d+)");
			Assert.InRange(before - paused, 0, 1);
			Assert.InRange(paused - resumed, 0, 1);
			// the tutorial's line of three: GameEventManager's points for 3
			Assert.Contains("ScorePanel/Score: 300", s[4]);

			// level 2 from the map: a look at the idle hint finds a linked block; the same run again taps it and turns the cube
			string prefs = run.Prefs();
			string look = Screens(run.Run(Level2)).Last();
			Match linked = Regex.Match(look, @"\[block\] \w+ at (\d+ \d+) \(hint\)");
			Assert.True(linked.Success, look);
			File.WriteAllText(run.Env["PLAYERPREFS_FILE"], prefs);
			s = Screens(run.Run(Level2 + "tap " + linked.Groups[1].Value + "\nwait 4\nscreen\nswipe 100 500 540 500 1\nwait 1\nscreen"));
			Assert.Contains("[blocks] side 0:", s[0]);
			Assert.True(Number(s[1], @"\[state\] score (\d+),") >= 300, s[1]);
			Assert.Equal(9, Regex.Matches(s[1], @"\[block\]").Count);
			Assert.DoesNotContain("[blocks] side 0:", s[2]);
		}

		[Fact]
		public void TimeRunsOutMoreTimeIsBoughtTheLevelIsWonAndThenLost()
		{
			var run = new HostRun();
			string o = run.Run(Level1 + "wait 70\nscreen\nclick BuyMoreTime\nwait 1\nclick OK Button\nwait 2\nscreen\ntap 320 568\nwait 20\nscreen\nprefs");
			string[] s = Screens(o);
			Assert.Contains("active: Screen - AboutToLoose", s[0]);
			int price = Number(s[0], @"Get more time for (\d+) netrinos");
			int netrinos = Number(s[0], @"netrinos (\d+), lives");
			Assert.Contains("active: (none)", s[1]);
			Assert.Equal(netrinos - price, Number(s[1], @"netrinos (\d+), lives"));
			Assert.InRange(Number(s[1], @"Timer: (\d+)"), 1, 15);
			// the goal reached: the outro, leftover seconds paid as coins, three stars saved and the next level open
			Assert.Contains("[sound] ccb_ingame_WonIngame", o);
			Assert.Contains("active: Screen - Map, Screen - Level success", s[2]);
			int coins = Number(s[2], @"\[state\] score \d+, coins (\d+)");
			Assert.InRange(coins, 1, 15);
			Assert.Contains("Level success/ChipCoins/Scoreline: " + coins, s[2]);
			Assert.Contains("Level success/Stars/Star2: 100%", s[2]);
			Assert.Contains("World 0/1/State: open", s[2]);
			int score = Number(s[2], @"\[state\] score (\d+),");
			Assert.Contains("[prefs] levelscore_0 = 3", o);
			Assert.Contains("[prefs] levelscore:1:points = " + score, o);

			// played again from the map and quit when time runs out: the fail screen and one life fewer; the quit popup
			// closed with its OK, so a second OK takes no second life
			o = run.Run(Title + "click World 0/0\nwait 6\ntap 320 100\nwait 70\nscreen\nclick Quit\nwait 1\nclick OK Button\nwait 3\nscreen\n"
				+ "click OK Button\nwait 1\nprefs");
			s = Screens(o);
			Assert.Contains("active: Screen - AboutToLoose", s[0]);
			Assert.Contains("active: Screen - Map, Screen - Level fail", s[1]);
			Assert.Contains("lives 4", s[1]);
			Assert.Contains("[prefs] lives = 4", o);
		}

		// A root with what scoring reaches: the logic, the character handler with no team, the score flash.
		static void Scoring()
		{
			GameObject root = new GameObject("PlayTests");
			NGUIManager.instance = root.AddComponent<NGUIManager>();
			new GameObject("ScoreFlash").AddComponent<ScoreFlash>().transform.parent = root.transform;
			GameObject off = new GameObject("off");
			off.SetActive(false);
			TalbeniaHandler.mainHandler = off.AddComponent<TalbeniaHandler>();
			TalbeniaHandler.talbeniaSlotHired = new Talbenia[4];
			Logic.mainLogic = off.AddComponent<Logic>();
			Logic.mainLogic.talbeniaHandler = TalbeniaHandler.mainHandler;
			Logic.mainLogic.holder = new CubeHolder();
			// long after the last match, so no quick-clear bonus is added
			typeof(Logic).GetField("scoreTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Logic.mainLogic, 10f);
			CubeManager.currentCubes = null;
		}

		[Theory]
		[InlineData(eGameEvent.blockpop, 0, 0)]
		[InlineData(eGameEvent.blockpop, 1, 100)]
		[InlineData(eGameEvent.blockpop, 3, 300)]
		[InlineData(eGameEvent.blockpop, 4, 160)]
		[InlineData(eGameEvent.blockpop, 5, 1000)]
		[InlineData(eGameEvent.blockpop, 9, 5400)]
		[InlineData(eGameEvent.combination, 3, 300)]
		public void PopScoresThePointsForItsBlockCount(eGameEvent evt, int count, int points)
		{
			Scoring();
			new GameObject("events").AddComponent<GameEventManager>().triggerOccured(evt, count, 2);
			Assert.Equal(points, Logic.mainLogic.score);
		}

		// Won only with the level goal done and the score at or over the goal; anything else offers more time.
		[Theory]
		[InlineData(true, 300, true)]
		[InlineData(true, 299, false)]
		[InlineData(false, 5000, false)]
		public void LevelIsWonOnlyWithGoalDoneAndScoreReached(bool goalDone, int score, bool won)
		{
			GameObject off = new GameObject("off");
			off.SetActive(false);
			Logic.mainLogic = off.AddComponent<Logic>();
			Logic.mainLogic.score = score;
			MenuManager.mainMenuManager = off.AddComponent<MenuManager>();
			MenuManager.mainMenuManager.menuState = (int)MenuManager.States.Game;
			NGUIManager.instance = null;
			LevelManager.activeLevel = new MapNode { completionScoreGoal = 300 };
			HudCommander.currentLevelGoalCompleted = goalDone;
			AboutToLooseView.levelFailCount = -1;
			GameTimer timer = off.AddComponent<GameTimer>();

			timer.CheckWinningCondition();

			Assert.Equal(won, timer.IsInvoking("FinishLevel"));
			Assert.Equal(won ? MenuManager.States.Game : MenuManager.States.Pause, (MenuManager.States)MenuManager.mainMenuManager.menuState);
			Assert.Equal(won ? -1 : 0, AboutToLooseView.levelFailCount);
			timer.CancelInvoke();
		}

		// A banner pausing a countdown (it pauses every frame) hands the countdown back, so READY and GO still show.
		[Theory]
		[InlineData(GameState.COUNTDOWN, 2, GameState.COUNTDOWN)]
		[InlineData(GameState.PLAY, 2, GameState.PLAY)]
		[InlineData(GameState.END, 1, GameState.END)]
		public void UnpauseReturnsToTheStateBeforeThePauses(GameState from, int pauses, GameState back)
		{
			typeof(Rotator).GetField("sRotator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			GameStateManager.state = from;
			for (int i = 0; i < pauses; i++) GameStateManager.Pause();
			GameStateManager.Unpause();
			Assert.Equal(back, GameStateManager.state);
		}

		// The HUD's progress bar counts each of the level's star goals the score has reached.
		[Theory]
		[InlineData(0, 0)]
		[InlineData(120, 1)]
		[InlineData(160, 2)]
		[InlineData(250, 3)]
		public void ProgressBarCountsTheStarGoalsTheScoreReached(int score, int stars)
		{
			Scoring();
			Logic.mainLogic.score = score;
			MenuManager.mainMenuManager = Logic.mainLogic.gameObject.AddComponent<MenuManager>();
			LevelManager.activeLevel = new MapNode { completionScoreGoal = 100, completionScoreTwoStar = 150, completionScoreThreeStar = 200 };
			LevelProgressBar bar = new GameObject("bar").AddComponent<LevelProgressBar>();
			bar.calcStars();
			Assert.Equal(stars, bar.starsReached);
		}

		// ---- the board: 27 blocks coloured by colour(x, y, z), all in place, a rotator turning it with face 0 in front ----
		const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;

		static Cube[] Board(Func<int, int, int, int> colour)
		{
			GameObject block = new GameObject("block", typeof(MeshRenderer), typeof(BoxCollider));
			block.SetActive(false);
			block.AddComponent<CubeFXRenderer>();
			CubeManager.buildCube(block, 3);
			foreach (Cube c in CubeManager.currentCubes)
			{
				c.active = true;
				c.SetSideColor(0, colour((int)c.cubePos.x, (int)c.cubePos.y, (int)c.cubePos.z));
			}
			GameObject off = new GameObject("rotator");
			off.SetActive(false);
			Rotator r = off.AddComponent<Rotator>();
			r.rotating = true;
			typeof(Rotator).GetField("sRotator", Any).SetValue(null, r);
			typeof(Rotator).GetField("cam", Any).SetValue(r, Child(off, "cam").AddComponent<Camera>());
			typeof(Rotator).GetField("profiler", Any).SetValue(r, off.AddComponent<Profiler>());
			TutorialManager.mainManager = off.AddComponent<TutorialManager>();
			TalbeniaHandler.mainHandler = off.AddComponent<TalbeniaHandler>();
			TalbeniaHandler.talbeniaSlotHired = new Talbenia[4];
			LevelManager.activeLevel = new MapNode { levelNumberBadge = "2" };
			Cube.resetStaticVariables();
			return CubeManager.currentCubes;
		}

		// A check while turning spawns matches on other faces only when no face has one: a line on the front face
		// leaves the board as it is. A point inside a block finds that block.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TurningSpawnsMatchesOnlyWhenNoFaceHasOne(bool frontLine)
		{
			// alternating colours make no line; the front face's centre block in its row's colour makes one
			Cube[] board = Board((x, y, z) => frontLine && x == 1 && y == 1 && z == 0 ? 1 : (x + y + z) % 2);
			int[] before = board.Select(c => c.front).ToArray();

			CombinationSecurity.checkForCombinations();

			Assert.Equal(frontLine, before.SequenceEqual(board.Select(c => c.front)));
			Assert.Same(CubeManager.GetCubes(0, 1, 2), CubeManager.GetCubes(0.5f, 1.5f, 2.5f));
		}

		// A block popped as the level loads lands once the level's first second is over, and is back in play.
		[Fact]
		public void BlockPoppedAsTheLevelLoadsLandsAfterItsFirstSecond()
		{
			Cube cube = Board((x, y, z) => 0)[0];
			cube.active = false;
			typeof(Cube).GetField("timeToRespawn", Any).SetValue(cube, 1f);
			EngineHost.RegisterScene("PlayTests", () => { });
			Application.LoadLevelAdditive("PlayTests");
			EngineHost.Frame();

			cube.CubeUpdate(0.6f);
			cube.CubeUpdate(0.6f);
			Wait(1.1f);
			cube.CubeUpdate(0.6f);

			Assert.True(cube.active);
		}

		// A fly-in started again midway, and again while its snap settles, leaves every block on its lattice spot and
		// the rotator with its own snap time.
		[Fact]
		public void RestartedFlyInEndsOnTheLatticeWithTheRotatorsSnapTime()
		{
			Cube[] board = Board((x, y, z) => (x + y + z) % 2);
			GameObject go = new GameObject("fly-in");
			CubeSpawnAnimator fly = go.AddComponent<CubeSpawnAnimator>();
			foreach (float seconds in new[] { 0.5f, 2.2f, 3f })
			{
				fly.StartAnimation();
				Wait(seconds);
			}
			go.SetActive(false);

			foreach (Cube c in board)
				Assert.Equal(c.cubePos - Vector3.one, c.cubeObject.transform.localPosition);
			Assert.Equal(0.45f, Rotator.mainRotator.timeToSnap);
		}
	}
}
