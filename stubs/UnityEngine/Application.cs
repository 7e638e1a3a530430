// Stand-in for the Unity engine's Application, Screen and SystemInfo (UnityEngine): level loading through the
// scenes the host registers (done at the end of the current frame), the persistent data folder
// (env PERSISTENT_DATA_PATH or ./persistent), a portrait 640x1136 phone screen, and plain device facts.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback logCallback;
		static int logThread;
		// As in Unity, the callback gets the main thread's log lines only.
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; logThread = Environment.CurrentManagedThreadId; }
		internal static void HandleLog(string line, LogType type)
		{
			if (logCallback != null && Environment.CurrentManagedThreadId == logThread) logCallback(line, string.Empty, type);
		}
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isLoadingLevel => false;
		public static int levelCount => EngineHost.SceneName(0) == null ? 0 : CountScenes();
		static int CountScenes() { int n = 0; while (EngineHost.SceneName(n) != null) n++; return n; }
		public static void LoadLevel(string name) => EngineHost.RequestLoad(name, false);
		public static void LoadLevel(int index) => EngineHost.RequestLoad(EngineHost.SceneName(index) ?? "#" + index, false);
		public static void LoadLevelAdditive(string name) => EngineHost.RequestLoad(name, true);
		public static void LoadLevelAdditive(int index) => EngineHost.RequestLoad(EngineHost.SceneName(index) ?? "#" + index, true);

		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "persistent" : p);
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string temporaryCachePath => persistentDataPath;
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => true;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string version => "1.0";
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit() => Debug.Log("Application.Quit");
	}

	public static class Screen
	{
		public static int width => 640;
		public static int height => 1136;
		public static float dpi => 326f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes("device:" + Environment.MachineName));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
		public static string deviceModel => "Stand-in device";
		public static string operatingSystem => Environment.OSVersion.ToString();
	}
}
