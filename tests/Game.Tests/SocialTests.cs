/*
 * Tests social play and the daily reward in two ways. End-to-end runs go through HostRun: each
 * seeds saved prefs, starts a local server, posts friends' scores and gifts to it, and replays a
 * script of taps, clicks and waits. The test then reads the printed screen output, the server log
 * and the saved prefs. In-process tests attach game components to GameObjects, swap static
 * singletons such as NGUImap.instance or SocialManager.instance, and step frames with
 * EngineHost.Frame. Because statics and environment variables are shared by the whole process,
 * most in-process tests put back the singletons they swap.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J15 (social play: Facebook, server auth, friends' scores, inbox, mass invite, friend gate) and
	/// J16 (the daily reward / intro popup).
	public class SocialTests
	{
		/// <summary>
		/// Builds a run signed in as user 100, with three friends given as comma-separated id:name
		/// pairs. Later assertions look for the ids 201, 202 and 203 in the server log and the
		/// inbox.
		/// </summary>
		static HostRun Player()
		{
			var run = new HostRun();
			run.Env["FB_USER_ID"] = "100";
			run.Env["FB_FRIENDS"] = "201:Anna,202:Ben,203:Cleo";
			return run;
		}

		static string MapPrefs(string extra)
		{
			string prefs = "";
			// Each saved pref is one tab-separated line of type, key and value. Levels 1 to 5 get
			// 5000 points each, and extra is appended as is, so callers add lines in the same
			// format.
			for (int i = 1; i <= 5; i++) prefs += "int\tlevelscore:" + i + ":points\t5000\n";
			return prefs + extra;
		}

		[Fact]
		public void FriendsScoresShowInTheLevelAndOnTheResultAndTheFinishedScoreIsPushed()
		{
			var run = Player();
			// The returned handle goes back to StopServer, which also returns the server's log for
			// the assertions.
			var server = run.StartServer();
			// Friend 201 has a score of 250 on level node 1 before the game starts, so the level
			// and the result screen have a friend's score to show.
			run.Post("/server.example/pushscores", "userid", "201", "levelnode", "1", "score", "250");
			string taps = "";
			// The same six-tap sequence is played five times to get through the level; nothing is
			// checked until the final screen dump.
			for (int i = 0; i < 5; i++)
				taps += "tap 62 826\nwait 1\ntap 320 826\nwait 1\ntap 578 568\nwait 1\ntap 62 310\nwait 1\ntap 320 310\nwait 1\ntap 578 826\nwait 1\n";
			// Waits for the preload, enters through the title cube, dumps the screen, starts the
			// level, plays the taps, then waits long enough to reach the result screen before
			// dumping again.
			string output = run.Run("wait 8\ntap TitleCube\nwait 6\nscreen\ntap 320 568\nwait 2\ntap 320 568\nwait 2\n" + taps + "wait 30\nscreen");
			string log = HostRun.StopServer(server);
			Assert.Contains("FriendScoreContainer/FriendScore/FriendScoreLabel: Anna", output);
			Assert.Contains("FriendScoreContainer/FriendScore/Friend: 250", output);
			Assert.Contains("[screen] open Screen - Level success", output);
			Assert.Contains("Level success/Leaderboard/Grid/FriendScoreRow(Clone)/FriendName: Anna", output);
			// The server logs the pushed score, the level node and a 40-hex-digit user identifier.
			// The captured score must equal what the game saved locally for level 1.
			Match pushed = Regex.Match(log, @"pushscores -> 200 score (\d+) on 1 by [0-9a-f]{40} ");
			Assert.True(pushed.Success, log);
			Assert.Contains("int\tlevelscore:1:points\t" + pushed.Groups[1].Value, run.Prefs());
		}

		[Fact]
		public void ConnectingRewardsOnceAndTheInboxMassInviteAndFriendGateWorkThroughTheServer()
		{
			var run = Player();
			// fb_login_rewarded 0 leaves the first-login reward unpaid. The seeded 100 netrinos
			// and 3 lives are the baselines for the later balance checks, and lastPlayString is
			// set to now.
			run.Seed(MapPrefs("int\tfb_login_rewarded\t0\nint\tQbucks\t100\nint\tlives\t3\nstring\tlastPlayString\t"
				+ DateTime.Now.ToString() + "\n"));
			var server = run.StartServer();
			// Friend 201 at level 5 puts that friend's face on the map node.
			run.Post("/server.example/pushscores", "userid", "201", "levelnode", "5", "score", "900");
			// Three pending actions addressed to user 100: a life from 201, a key from 202 and a
			// life request from 203.
			run.Post("/server.example/playergift_lives", "userid", "201", "fbpost", "{\"request\":\"1\",\"to\":[\"100\"]}");
			run.Post("/server.example/playergift_key", "userid", "202", "fbpost", "{\"request\":\"2\",\"to\":[\"100\"]}");
			run.Post("/server.example/playerrequest_lives", "userid", "203", "fbpost", "{\"request\":\"3\",\"to\":[\"100\"]}");
			// Enters the map, connects, reads the inbox, accepts everything, asks for lives and
			// sends lives. It then opens the gate at World 0/5, asks for keys, and pays the gate
			// open through two confirmations.
			string output = run.Run("wait 8\ntap TitleCube\nwait 4\nclick Popup/OK Button\n"
				+ "click 6 connect\nwait 1\nclick PopupBig/OK Button\nwait 3\nscreen\nclick Popup/OK Button\nwait 1\n"
				+ "click 3 inbox\nwait 3\nscreen\nclick CheckAll\nclick Accept\nwait 3\nscreen\n"
				+ "click AskLives\nwait 3\nclick FriendInvite(Clone)#1\nclick Send\nwait 2\n"
				+ "click 3 inbox\nwait 2\nclick SendLives\nwait 3\nclick ToggleAll\nclick Send\nwait 2\n"
				+ "click World 0/5\nwait 2\nscreen\nclick Request\nwait 3\nclick Send\nwait 2\n"
				+ "click BuyAll\nwait 1\nclick Popup/OK Button\nwait 1\nclick Popup/OK Button\nwait 2\nscreen");
			// a later run signs in again: a returning member, not rewarded again
			string again = run.Run("wait 8\ntap TitleCube\nwait 4\nclick Popup/OK Button\nclick 6 connect\nwait 1\nclick PopupBig/OK Button\nwait 3\nscreen");
			// Both runs used the same server, so its log holds both sign-ins.
			string log = HostRun.StopServer(server);

			// sign-in, the server's auth and the first-login reward, paid once
			Assert.Contains("FB.Login: signed in as 100", output);
			// The first run's auth creates the member and the second run's auth finds it.
			Assert.Contains("auth -> 200 new member 100", log);
			Assert.Contains("auth -> 200 returning member 100", log);
			Assert.Contains("Popup/Header: Connected!", output);
			// Counted over both runs together: the reward message must appear exactly once.
			Assert.Single(Regex.Matches(output + again, "LOGGED IN FOR THE FIRST TIME"));
			// Only the last [state] line of the second run is checked, so an earlier balance can't
			// satisfy the match.
			Assert.Contains("coins 5000,", again.Substring(again.LastIndexOf("[state]")));
			// a friend who reached level 5 shows there on the map: that face fetches the friend's picture before the inbox opens
			int face = log.IndexOf("GET graph.facebook.com/201/picture");
			// IndexOf gives -1 when the picture fetch is missing, so the lower bound of 0 also
			// fails that case. The upper bound requires the fetch to come before the first claim.
			Assert.InRange(face, 0, log.IndexOf("playergift_claim"));
			// the inbox lists the life, the key and the request; accepting grants and claims them
			Assert.Contains("InboxEntry(Clone)/Text: sent you a life.", output);
			Assert.Contains("InboxEntry(Clone)/Text: Send a life back?", output);
			Assert.Contains("InboxEntry(Clone)/Text: asks for a life.", output);
			Assert.Contains("claimed lifegift from 201 to 100", log);
			Assert.Contains("claimed key from 202 to 100", log);
			// Accepting 203's request sends a life back to 203.
			Assert.Contains("lifegift from 100 to [203]", log);
			// The one key from 202 fills one of the gate's three slots.
			Assert.Contains("World 0/5/State: gate 1/3 keys", output);
			// Three seeded lives plus the life from 201.
			Assert.Contains("lives 4", output);
			// mass invite: asking lives, sending lives, asking for keys at the gate
			Assert.Matches(@"liferequest from 100 to \[20\d\]", log);
			Assert.Matches(@"lifegift from 100 to \[20\d,20\d,20\d\]", log);
			Assert.Matches(@"gaterequest from 100 to \[20\d,20\d,20\d\]", log);
			// the gate's wait started on entering it; paying its price opens it
			Assert.Matches("Screen - Friendgate/timerLabel: (1d  0h|23h  59m)", output);
			// Limits the next checks to the final screen dump, after the gate was paid.
			string end = output.Substring(output.LastIndexOf("> screen"));
			Assert.Contains("World 0/5/State: gate open", end);
			// The seeded 100 netrinos are down to 70 by the end.
			Assert.Contains("netrinos 70,", end);
			Assert.DoesNotContain("ERROR: ArgumentNullException", output);   // the currency push at the gate keeps no score
			// Slot 3 of gate 1 is marked as paid rather than holding a friend id.
			Assert.Contains("string\tgatekey_1_3\tpaid", run.Prefs());
		}

		[Fact]
		public void DailyRewardPopupOpensTheMysteryBoxesAndItsCoinDoublerFlagTurnsTheDoublerOn()
		{
			var run = Player();
			run.Seed(MapPrefs(""));
			var server = run.StartServer();
			// the coin doubler was bought earlier on this device: the server holds it
			run.Post("/api.backend.example/device_save/1.2", "device", SystemInfo.deviceUniqueIdentifier, "coindoubler", "1");
			string output = run.Run("wait 8\ntap TitleCube\nwait 4\nscreen\nclick Popup/OK Button\nwait 1\nclick dailyRewardButton\nwait 2\nscreen");
			string log = HostRun.StopServer(server);
			Assert.Contains("Popup/Header: Daily reward", output);
			Assert.Contains("Popup/Body: Your daily mystery boxes are ready!", output);
			Assert.Contains("[screen] open Screen - MysteryBoxes", output);
			Assert.Contains("Screen - MysteryBoxes/descLabel: Pick a box, the first one is free!", output);
			// The next reward counts down from 23:59:, which shows the reward was just taken.
			Assert.Contains("dailyRewardLabel: 23:59:", output);
			Assert.Contains("(reset), coin doubler", log);
			// The server's flag ends up saved locally, which turns the doubler on.
			Assert.Contains("int\tCoinDoubler\t1", run.Prefs());
		}

		[Fact]
		public void AGateWaitThatHasPassedOpensTheGateAtLaunch()
		{
			var run = Player();
			// the wait at gate 1 (level 5) started 25 hours ago, saved as the game saves it
			run.Seed(MapPrefs("string\tlastGateString\t" + DateTime.Now.AddHours(-25).ToString() + "\nint\tlastGateIndex\t1\n"));
			// RunWithServer keeps the server's log in run.ServerLog for the checks below.
			string output = run.RunWithServer("wait 8\ntap TitleCube\nwait 4\nscreen");
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("World 0/5/State: gate open", output);
			Assert.Contains("playergift_clearkeys -> 200 cleared", run.ServerLog);
			// Slot 3 is marked as waited, and the saved start time is removed so no new wait is
			// shown for this gate.
			Assert.Contains("string\tgatekey_1_3\twaited", run.Prefs());
			Assert.DoesNotContain("lastGateString", run.Prefs());
		}

		[Fact]
		public void TheDailyPopupShowsOnceADay()
		{
			var run = Player();
			run.Seed(MapPrefs(""));
			var server = run.StartServer();
			// the day's first run shows the popup and the reward is taken; a second run that day shows only the countdown
			string first = run.Run("wait 8\ntap TitleCube\nwait 4\nscreen\nclick Popup/OK Button\nwait 1\nclick dailyRewardButton\nwait 2");
			// Same run and same day, so the prefs saved by the first run carry over.
			string second = run.Run("wait 8\ntap TitleCube\nwait 4\nscreen");
			string log = HostRun.StopServer(server);
			Assert.Contains("Popup/Header: Daily reward", first);
			Assert.DoesNotContain("Daily reward", second);
			Assert.Contains("dailyRewardLabel: 23:59:", second);
			// The server log reports the seconds left until the next daily reward.
			Assert.Matches(@"daily reward in \d+s for", log);
		}

		static MapNode Gate(int id)
		{
			// A map node that is a friend gate. Its open state is looked up by gateID, so separate
			// nodes with the same id share it.
			return new MapNode { friendgate = true, gateID = id, levelNumberBadge = "" };
		}

		[Fact]
		public void KeysFromThreeDifferentFriendsOpenTheGateAndARepeatedSenderFillsNoSlot()
		{
			FreshPrefs();
			Environment.SetEnvironmentVariable("FB_USER_ID", "100");
			// Signs in as user 100 so that friend ids can be recorded as keys.
			FB.Login("user_friends");
			EngineHost.Frame();
			Assert.True(FB.IsLoggedIn);
			GameObject go = new GameObject("rules");
			// Kept inactive so the added components' Unity lifecycle callbacks don't run; the test
			// calls their methods directly.
			go.SetActive(false);
			NGUImap previousMap = NGUImap.instance;
			NGUImap.instance = go.AddComponent<NGUImap>();
			MailManager mail = go.AddComponent<MailManager>();
			MapNode gate = Gate(901);
			// unlockedFriendgate fills the slots of NGUImap.currentGate.
			NGUImap.currentGate = gate;

			mail.unlockedFriendgate("201");
			// A second key from the same friend: slot 1 keeps 201 and slot 2 stays empty.
			mail.unlockedFriendgate("201");
			Assert.Equal("201", PlayerPrefs.GetString("gatekey_901_1"));
			Assert.False(PlayerPrefs.HasKey("gatekey_901_2"));
			Assert.False(gate.isGateOpen());
			mail.unlockedFriendgate("202");
			Assert.False(gate.isGateOpen());
			mail.unlockedFriendgate("203");
			// Slots are stored as gatekey_<gateID>_<slot>, so 201, 202 and 203 land in slots 1, 2
			// and 3 of gate 901.
			Assert.Equal("203", PlayerPrefs.GetString("gatekey_901_3"));
			Assert.True(gate.isGateOpen());
			// another node of the same gate is open too, one of another gate is not
			Assert.True(Gate(901).isGateOpen());
			Assert.False(Gate(902).isGateOpen());
			NGUImap.instance = previousMap;
			NGUImap.currentGate = null;
			UnityEngine.Object.Destroy(go);
			EngineHost.Frame();
		}

		[Fact]
		public void LikeAndRateRecordTheChoice()
		{
			FreshPrefs();
			Environment.SetEnvironmentVariable("FB_USER_ID", "100");
			FB.Login("user_friends");
			EngineHost.Frame();
			GameObject go = new GameObject("likerate");
			go.SetActive(false);
			NGUIManager previous = NGUIManager.instance;
			SocialManager previousSocial = SocialManager.instance;
			NGUIManager.instance = go.AddComponent<NGUIManager>();   // nothing shown: closing is a no-op
			SocialManager.instance = go.AddComponent<SocialManager>();
			LikeAndRateUsScreen screen = go.AddComponent<LikeAndRateUsScreen>();
			// The flags are static, so they are reset from any earlier test.
			LikeAndRateUsScreen.liked = LikeAndRateUsScreen.rated = false;

			screen.RateButtonHandler();
			Assert.True(LikeAndRateUsScreen.rated);
			// Rating records ratedUs as 1.
			Assert.Equal(1, PlayerPrefs.GetInt("ratedUs"));
			screen.LikeButtonHandler();
			Assert.True(LikeAndRateUsScreen.liked);
			// a like waits for the check of the page's likes (1); the box is given only once that finds it
			Assert.Equal(1, PlayerPrefs.GetInt("mb_on_like"));
			// The check of the page's likes runs on this frame. It finds no like, so likesMe stays
			// false and the box stays pending.
			EngineHost.Frame();
			Assert.False(SocialManager.likesMe);
			Assert.Equal(1, PlayerPrefs.GetInt("mb_on_like"));
			NGUIManager.instance = previous;
			SocialManager.instance = previousSocial;
			UnityEngine.Object.Destroy(go);
			EngineHost.Frame();
		}

		[Fact]
		public void TheGateWaitStartsOnceForEachGateAndCountsDown()
		{
			FreshPrefs();
			// The economy value is static and is changed below, so it is saved here and put back
			// at the end.
			int delay = Economy.friendGateUnlockDelay;
			// Clears the timer's static state left by other tests.
			UnlockTimer.lastGateIndex = -1;
			UnlockTimer.timerEnabled = false;
			// The first call for a gate saves its index and start time and returns true. Asking
			// again for the same gate returns false and starts nothing.
			Assert.True(UnlockTimer.IsNewFriendGate(903));
			Assert.Equal(903, PlayerPrefs.GetInt("lastGateIndex"));
			Assert.True(PlayerPrefs.HasKey("lastGateString"));
			Assert.False(UnlockTimer.IsNewFriendGate(903));
			// the wait counts down from the economy's delay: the two largest units, never below zero
			Func<string, string> L = LocalizationManager.GetFromKey;
			// 90061 seconds is 86400 + 3600 + 60 + 1, that is 1 day, 1 hour, 1 minute and 1
			// second; only days and hours are shown.
			Economy.friendGateUnlockDelay = 90061;
			Assert.Equal("1" + L("TIMER_DAYS") + "  1" + L("TIMER_HOURS"), UnlockTimer.countDownText());
			// A negative delay leaves a wait already past, which shows as zero minutes and zero
			// seconds.
			Economy.friendGateUnlockDelay = -50;
			Assert.Equal("0" + L("TIMER_MINUTES") + "  0" + L("TIMER_SECONDS"), UnlockTimer.countDownText());
			// A different gate starts a new wait.
			Assert.True(UnlockTimer.IsNewFriendGate(904));
			Economy.friendGateUnlockDelay = delay;
			UnlockTimer.timerEnabled = false;
		}

		[Fact]
		public void AnOfflineStartKeepsTheEarlierLoginAndAFailedAuthWithNothingCachedEndsCleanly()
		{
			var run = Player();
			// A login saved by an earlier session.
			run.Seed(MapPrefs("string\tfbid\t100\n"));
			// no server: the start is logged out, and the auth after signing in fails with no reply cached
			string output = run.Run("wait 8\ntap TitleCube\nwait 4\nprefs\nclick 6 connect\nwait 1\nclick PopupBig/OK Button\nwait 3\nscreen");
			// Checked before the connect click, to show the saved id survived the offline start.
			Assert.Contains("[prefs] fbid = 100", output.Substring(0, output.IndexOf("> click 6 connect")));
			Assert.Contains("FB.Login: signed in as 100", output);
			Assert.DoesNotContain("Exception", output);
		}

		// The stand-in's sign-in state, as after a sign-out (it has no call for one).
		static void SignedOut()
		{
			// Reflection writes the static sign-in properties directly, setting them to signed
			// out.
			typeof(FB).GetProperty("IsLoggedIn").SetValue(null, false);
			typeof(FB).GetProperty("UserId").SetValue(null, string.Empty);
		}

		[Fact]
		public void ACancelledFriendsPermissionLoginIsNotAskedAgain()
		{
			FreshPrefs();
			// The process-wide variable is saved so it can be put back after the test.
			string user = Environment.GetEnvironmentVariable("FB_USER_ID");
			Environment.SetEnvironmentVariable("FB_USER_ID", null);   // the login answers with an error
			SignedOut();
			GameObject go = new GameObject("invite");
			go.SetActive(false);
			MassInviteScreen screen = go.AddComponent<MassInviteScreen>();
			// Console output is captured, because the login calls and friend requests are read
			// from it.
			TextWriter console = System.Console.Out;
			var log = new StringWriter();
			System.Console.SetOut(log);
			try
			{
				// Calls the private friendsLoaded callback with an error result, as if loading
				// friends had failed.
				typeof(MassInviteScreen).GetMethod("friendsLoaded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { new FBResult(string.Empty, "network error") });
				// Ten frames give any further login attempt time to appear in the log.
				for (int i = 0; i < 10; i++) EngineHost.Frame();
			}
			finally { System.Console.SetOut(console); }
			Environment.SetEnvironmentVariable("FB_USER_ID", user);
			// Exactly one login attempt, and no request for invitable friends after it.
			Assert.Single(Regex.Matches(log.ToString(), @"FB\.Login \("));
			Assert.DoesNotContain("invitable_friends", log.ToString());
			UnityEngine.Object.Destroy(go);
			EngineHost.Frame();
		}

		[Fact]
		public void MapFriendsKeepTheirFullIds()
		{
			FreshPrefs();
			var run = new HostRun();
			// Both ids are above the 32-bit int maximum of 2147483647; the test checks they are
			// kept as written.
			run.Env["FB_FRIENDS"] = "10000000201:Anna,10000000202:Ben";
			var server = run.StartServer();
			run.Post("/server.example/pushscores", "userid", "10000000201", "levelnode", "3", "score", "100");
			run.Post("/server.example/pushscores", "userid", "10000000202", "levelnode", "3", "score", "200");
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			// Points the in-process game at this run's server until the finally block.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", run.Env["GAME_SERVER_URL"]);
			MenuManager previousMenu = MenuManager.mainMenuManager;
			MailManager previousMail = MailManager.mainMailManager;
			GameObject off = new GameObject("menu");
			off.SetActive(false);
			MenuManager.mainMenuManager = off.AddComponent<MenuManager>();
			GameObject go = new GameObject("social");
			// The coroutine is started on this active object; Unity only runs coroutines on active
			// GameObjects.
			MailManager mail = go.AddComponent<MailManager>();
			SocialManager social = off.AddComponent<SocialManager>();
			// Cleared so the frame loop below can tell when the progress has arrived.
			SocialManager.playerProgress = null;
			try
			{
				mail.StartCoroutine(social.getFriendsAndActions());
				// Steps up to 20 frames and stops as soon as progress is set.
				for (int i = 0; i < 20 && SocialManager.playerProgress == null; i++) EngineHost.Frame();
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
				HostRun.StopServer(server);
				MenuManager.mainMenuManager = previousMenu;
				MailManager.mainMailManager = previousMail;
				SocialManager.socialBoxData = null;
			}
			// The friends at level 3, in posted order, with their ids intact.
			Assert.Equal("10000000201,10000000202", string.Join(",", SocialManager.playerProgress[3]));
			UnityEngine.Object.Destroy(go);
			UnityEngine.Object.Destroy(off);
			EngineHost.Frame();
		}

		[Fact]
		public void TheFriendScorePanelShowsEachFriendAndLaysOutOnlyTheNewRowsWhenShownAgain()
		{
			MapNode previous = LevelManager.activeLevel;
			// A level with two friend scores for the panel to show.
			LevelManager.activeLevel = new MapNode { friendScores = new List<FriendScoreEntry> {
				new FriendScoreEntry { friendname = "Anna", score = 250 }, new FriendScoreEntry { friendname = "Ben", score = 120 } } };
			GameObject panel = new GameObject("FriendScorePanel");
			panel.SetActive(false);
			UIGrid grid = panel.AddComponent<UIGrid>();
			GameObject templates = new GameObject("templates");
			templates.SetActive(false);
			// The row prefab sits under an inactive parent, so only the copies the panel makes are
			// active.
			GameObject prefab = Child(templates, "FriendEntry");
			prefab.AddComponent<UILabel>();
			panel.AddComponent<FriendScorePanel>().friendEntryPrefab = prefab;
			// The panel is shown twice. The second pass must still find exactly two rows at x
			// positions 0 and cellWidth, so showing it again adds no duplicate rows.
			for (int shown = 0; shown < 2; shown++)
			{
				panel.SetActive(true);
				EngineHost.Frame();
				var rows = Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i)).ToList();
				Assert.Equal(new[] { "Anna 250", "Ben 120" }, rows.Select(r => r.GetComponent<UILabel>().text));
				Assert.Equal(new[] { 0f, grid.cellWidth }, rows.Select(r => r.localPosition.x));
				panel.SetActive(false);
			}
			LevelManager.activeLevel = previous;
			UnityEngine.Object.Destroy(panel);
			UnityEngine.Object.Destroy(templates);
			EngineHost.Frame();
		}
	}
}
