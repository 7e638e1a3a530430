/*
 * Tests the game's start and world map. Two runs go through HostRun: the first has no saved state
 * and goes straight into level one; the second reuses the same saved state and opens the map with
 * its popup. A seeded run walks a map node through its pre-level screens into the game. In-process
 * tests load map nodes from a server reply, decide whether the intro popup shows, and drive the
 * map camera and the centring of a child, restoring the singletons they swap.
 */
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J1 (start and preload, entering through the title cube) and J2 (the world map).
	public class StartTests
	{
		[Fact]
		public void FirstRunStartsLevelOneAndLaterRunsOpenTheMapWithTheIntroPopup()
		{
			var run = new HostRun();
			// No prefs are seeded, so this is a first run.
			string first = run.Run("wait 8\nscreen\ntap TitleCube\nwait 6\nscreen");
			Assert.Contains("ProgressBar: 100%", first);
			Assert.Contains("EnterButton/Label: Enter the interwebs!", first);
			Assert.Contains("[scene] Game", first);
			Assert.Contains("[block] ", first);

			// The same HostRun keeps the prefs saved by the first run, so this start counts as a
			// later run.
			string second = run.RunWithServer("wait 8\ntap TitleCube\nwait 6\nscreen");
			Assert.DoesNotContain("[scene] Game", second);
			Assert.Contains("[scene] WorldMap", second);
			Assert.Contains("active: Screen - Map", second);
			Assert.Contains("Popup/Header: Daily reward", second);
		}

		[Fact]
		public void MapShowsProgressAndStarsAndAnOpenNodeLeadsThroughItsPreLevelScreenIntoTheLevel()
		{
			var run = new HostRun();
			// 5000 points on level 1 gives that node three stars and opens the next one.
			run.Seed("int\tlevelscore:1:points\t5000\n");
			string output = run.Run("wait 8\ntap TitleCube\nwait 4\nscreen\nclick World 0/2\nwait 1\nscreen\n"
				+ "click World 0/1\nwait 2\nclick Play\nwait 3\nclick StartButton\nwait 4\nclick StartButton\nwait 4");
			Assert.Contains("World 0/0/State: stars 3/3", output);
			Assert.Contains("World 0/1/State: open", output);
			Assert.Contains("World 0/2/State: locked", output);
			int lockedClick = output.IndexOf("> click World 0/2");
			// Clicking the locked node opens no screen: the first screen opened after that click
			// comes only after the click on World 0/1.
			Assert.True(output.IndexOf("[screen] open", lockedClick) > output.IndexOf("> click World 0/1"));
			Assert.Contains("[screen] open Screen - Pick Powerweapons", output);
			Assert.Contains("[screen] open Screen - Team Selection", output);
			// The level scene loads only after the team selection screen.
			Assert.True(output.IndexOf("[scene] Game") > output.IndexOf("[screen] open Screen - Team Selection"));
		}

		// ---- in process: the map's and the intro popup's rules

		[Fact]
		public void AFirstMapLoadSavesAServerScoreUnderTheKeyTheNodeReads()
		{
			FreshPrefs();
			GameObject go = new GameObject("StartTests");
			go.SetActive(false);
			PreloadManager preloader = PreloadManager.preloader;
			// The map loader works through the static preloader, so a fresh one is installed and
			// the old one put back afterwards.
			PreloadManager.preloader = go.AddComponent<PreloadManager>();
			MapManager.MapNodes = null;
			try
			{
				go.AddComponent<MapManager>().LoadMapNodes(JSON.Parse("{\"result\":[{\"world_order\":0,\"levels\":["
					+ "{\"level_order\":9,\"node_number\":\"9\",\"game_mode\":\"freebox\",\"myscore\":3000},"
					+ "{\"level_order\":10,\"node_number\":\"10\",\"game_mode\":\"char\",\"unlocks_character\":\"02_E_RED\",\"myscore\":4000}]}]}"));
				// Each node's score comes from the reply's myscore.
				Assert.Equal(new[] { 3000, 4000 }, MapManager.MapNodes.Select(n => n.playerScores()));
				// A character node also saves its score under an unlock key built from the
				// character name without underscores: 02_E_RED becomes 02ERED.
				Assert.Equal(4000, PlayerPrefs.GetInt("levelscore:unlock:02ERED:points"));
			}
			finally
			{
				MapManager.MapNodes = null;
				PreloadManager.preloader = preloader;
				UnityEngine.Object.Destroy(go);
				EngineHost.Frame();
			}
		}

		[Theory]
		[InlineData("1", true)]
		[InlineData("0", false)]
		public void TheDailyInfoPopupOpensOnlyWhenTheServerSaysShow(string show, bool opened)
		{
			GameObject go = new GameObject("StartTests");
			go.SetActive(false);
			IntroPopup intro = go.AddComponent<IntroPopup>();
			NGUIManager manager = NGUIManager.instance;
			NGUIManager.instance = go.AddComponent<NGUIManager>();
			typeof(IntroPopup).GetField("vars", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(intro, JSON.Parse("{\"data\":[{\"show\":\"" + show + "\"}]}"));
			bool ran = false;
			// The map's static daily-info action records whether the popup opened.
			NGUImap.dailyInfoAction = () => ran = true;
			try
			{
				intro.showPopup();
				Assert.Equal(opened, ran);
			}
			finally
			{
				NGUImap.dailyInfoAction = null;
				NGUIManager.instance = manager;
				UnityEngine.Object.Destroy(go);
				EngineHost.Frame();
			}
		}

		[Fact]
		public void TheMapCameraReachesTheLatestFocusAndCentringAChildHighlightsAndGrowsIt()
		{
			GameObject go = new GameObject("StartTests");
			MapCamera camera = go.AddComponent<MapCamera>();
			camera.targettingSpeed = 30f;
			bool reached = false;
			camera.FocusOnTarget(new Vector3(5, 0, 0));
			// The second focus replaces the first, so the camera has to end at -5 and call this
			// callback.
			camera.FocusOnTarget(new Vector3(-5, 0, 0), () => reached = true);
			go.AddComponent<UICenterOnChild>();
			go.AddComponent<NGUIScaleOnCenter>();
			GameObject first = Child(go, "First/BackgroundHighlight"), second = Child(go, "Second/BackgroundHighlight");
			try
			{
				EngineHost.Frame();
				// Centres on Second, the parent of the second highlight.
				go.GetComponent<UICenterOnChild>().onCenter(second.transform.parent.gameObject);
				for (int i = 0; i < 15; i++) EngineHost.Frame();
				Assert.Equal(new Vector3(-5, 0, 0), go.transform.position);
				Assert.True(reached);
				// Only the centred child's highlight is active. Its scale grows past 1.1 while the
				// other child stays at 1.
				Assert.False(first.activeSelf);
				Assert.True(second.activeSelf);
				Assert.True(second.transform.parent.localScale.x > 1.1f);
				Assert.Equal(1f, first.transform.parent.localScale.x);
			}
			finally
			{
				UnityEngine.Object.Destroy(go);
				EngineHost.Frame();
			}
		}
	}
}
