// Stand-in for Unity Ads (UnityEngine.Advertisements): always supported and ready; Show logs the zone and, on
// the next frame, reports the ad as watched to the end (ShowResult.Finished) through the options' callback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Finished = 2 }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public enum DebugLevel { NONE = 0 }
		public static DebugLevel debugLevel { get; set; }
		public static bool allowPrecache { get; set; }
		public static bool isSupported => true;
		public static bool isInitialized { get; private set; }
		public static bool isShowing { get; private set; }
		public static void Initialize(string appId, bool testMode = false) => isInitialized = true;
		public static bool isReady(string zoneId = null) => !isShowing;
		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			Debug.Log("Advertisement shown: " + (zoneId ?? "default"));
			isShowing = true;
			EngineHost.Later(() =>
			{
				isShowing = false;
				options?.resultCallback?.Invoke(ShowResult.Finished);
			});
		}
	}
}
