// Stand-in for the Unity engine's Application, Screen and SystemInfo (UnityEngine): level loading through the
// scenes the host registers (done at the end of the current frame), the persistent data folder
// (env PERSISTENT_DATA_PATH or ./persistent), a portrait 640x1136 phone screen, and plain device facts.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10,
		German = 15 // by name only: the game asks for its "german" strings by systemLanguage's lower-cased name
	}

	public enum LogType { Error, Warning = 2, Log = 3 }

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
		public static void LoadLevel(string name) => EngineHost.RequestLoad(name, false);
		public static void LoadLevelAdditive(string name) => EngineHost.RequestLoad(name, true);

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
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
	}

	public static class Screen
	{
		public static int width => 640;
		public static int height => 1136;
		public static float dpi => 326f;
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
	}
}
