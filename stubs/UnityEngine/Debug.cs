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
		public static void LogWarning(object message) => Write("WARNING: ", message);
		public static void LogError(object message) => Write("ERROR: ", message);
	}
}
