// Stand-in for the Unity engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms[.GameCenter]):
// sign-in succeeds (answered on the next frame, as the real service answers later); achievement progress
// reports are accepted and logged; the achievements screen is only logged.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
	}

	internal sealed class LocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string id => authenticated ? "local-player" : "";
		public void Authenticate(Action<bool> callback) => EngineHost.Later(() => { authenticated = true; callback?.Invoke(true); });
	}

	internal sealed class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();
		static readonly Dictionary<string, Achievement> progress = new Dictionary<string, Achievement>();
		public static ILocalUser localUser => user;

		public static void ReportProgress(string achievementID, double progressValue, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress " + achievementID + " " + progressValue);
			progress[achievementID] = new Achievement { id = achievementID, percentCompleted = progressValue };
			EngineHost.Later(() => callback?.Invoke(user.authenticated));
		}
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			var list = new List<IAchievement>(progress.Values);
			// Gives only the progress reported during this run, the last report for each ID.
			// Unity's Social.LoadAchievements asks the platform's service for the player's stored
			// achievements.
			EngineHost.Later(() => callback?.Invoke(list.ToArray()));
		}
		public static void ShowAchievementsUI() => Debug.Log("Social.ShowAchievementsUI");
	}
}
