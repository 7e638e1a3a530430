// Stand-in for Google Play Games (sign-in and achievements on Android): the game only sets its debug-log switch
// (sign-in and progress go through Unity's Social stand-in); BasicApi is only named in a `using`.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }
	}
}

namespace GooglePlayGames.BasicApi
{
	public static class UsingOnly { }
}
