// Stand-in for GameAnalytics (GA, an analytics service): nothing is sent; each call logs one line.
using UnityEngine;

public static class GA
{
	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string eventName) { Debug.Log("GA event: " + eventName); }
			public static void NewEvent(string eventName, float value) { Debug.Log("GA event: " + eventName + " = " + value); }
		}
	}

	public static class SettingsGA
	{
		// The service's own connectivity check; the stand-in has nothing to check and reports a connection.
		public static bool InternetConnectivity { get { return true; } }
		public static void SetCustomUserID(string userId) { Debug.Log("GA user id: " + userId); }
	}
}
