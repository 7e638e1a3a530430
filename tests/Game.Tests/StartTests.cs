using Xunit;

namespace Game.Tests
{
	/// J1 (start and preload, entering through the title cube) and J2 (the world map).
	public class StartTests
	{
		[Fact]
		public void FirstRunStartsLevelOneAndLaterRunsOpenTheMapWithTheIntroPopup()
		{
			var run = new HostRun();
			string first = run.Run("wait 8\nscreen\ntap TitleCube\nwait 6\nscreen");
			Assert.Contains("ProgressBar: 100%", first);
			Assert.Contains("EnterButton/Label: Enter the interwebs!", first);
			Assert.Contains("[scene] Game", first);
			Assert.Contains("[block] ", first);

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
			run.Seed("int\tlevelscore:1:points\t5000\n");
			string output = run.Run("wait 8\ntap TitleCube\nwait 4\nscreen\nclick World 0/2\nwait 1\nscreen\n"
				+ "click World 0/1\nwait 2\nclick Play\nwait 3\nclick StartButton\nwait 4\nclick StartButton\nwait 4");
			Assert.Contains("World 0/0/State: stars 3/3", output);
			Assert.Contains("World 0/1/State: open", output);
			Assert.Contains("World 0/2/State: locked", output);
			int lockedClick = output.IndexOf("> click World 0/2");
			Assert.True(output.IndexOf("[screen] open", lockedClick) > output.IndexOf("> click World 0/1"));
			Assert.Contains("[screen] open Screen - Pick Powerweapons", output);
			Assert.Contains("[screen] open Screen - Team Selection", output);
			Assert.True(output.IndexOf("[scene] Game") > output.IndexOf("[screen] open Screen - Team Selection"));
		}
	}
}
