using Xunit;

namespace Game.Tests
{
	/// J1: start and preload, then entering through the title cube.
	public class StartTests
	{
		[Fact]
		public void FirstRunStartsLevelOneAndSecondRunOpensTheMap()
		{
			var run = new HostRun();
			string first = run.Run("wait 8\nscreen\ntap TitleCube\nwait 6\nscreen");
			Assert.Contains("ProgressBar: 100%", first);
			Assert.Contains("[scene] Game", first);

			string second = run.Run("wait 8\ntap TitleCube\nwait 6\nscreen");
			Assert.DoesNotContain("[scene] Game", second);
			Assert.Contains("active: Screen - Map", second);
		}
	}
}
