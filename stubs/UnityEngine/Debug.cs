// Stand-in for the Unity engine's Debug (UnityEngine): log lines to standard output, one line per call
// (warnings prefixed "WARNING: ", errors "ERROR: "), each also handed to Application's log callback; drawing helpers do nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object sync = new object();
		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			lock (sync) Console.Out.WriteLine(line);
			Application.HandleLog(line, prefix == "" ? LogType.Log : prefix == "ERROR: " ? LogType.Error : LogType.Warning);
		}
		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("WARNING: ", message);
		public static void LogWarning(object message, Object context) => Write("WARNING: ", message);
		public static void LogError(object message) => Write("ERROR: ", message);
		public static void LogError(object message, Object context) => Write("ERROR: ", message);
		public static void LogException(Exception e) => Engine.LogException(e);
		public static void LogException(Exception e, Object context) => Engine.LogException(e);
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
		public static bool isDebugBuild => true;
	}
}
