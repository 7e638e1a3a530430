/*
 * Tests currency, the store, mystery boxes and lives. End-to-end runs replay click scripts through
 * HostRun and read balances from the printed [state] lines, which State picks out by their order.
 * AssertPrizeGranted ties a prize popup to the change between two of those lines. In-process tests
 * call Game first: it resets prefs, seeds integer values and installs the singletons the rules use
 * on an inactive root. They then check spending, paid purchases, the coin doubler, the lives
 * recharge, the toolbar and the netrino effect.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J8 currency and store, J9 mystery boxes, J10 lives.
	public class StoreTests
	{
		/// <summary>
		/// Waits out the preload, enters through the title cube and waits for the map.
		/// </summary>
		const string Enter = "wait 8\ntap TitleCube\nwait 6\n";

		// A returning player's saved state (PlayerPrefs file lines: type, key, value).
		static void Seed(HostRun run, params string[] prefs)
		{
			string text = "";
			// Split with a limit of 3 keeps any spaces in the value, such as a saved date.
			foreach (string p in prefs) text += string.Join("\t", p.Split(' ', 3)) + "\n";
			run.Seed(text);
		}

		static string State(string output, int index)
		{
			// Captures coins, netrinos and lives but not the score. index counts [state] lines
			// from 0.
			MatchCollection m = Regex.Matches(output, @"\[state\] score \d+, (coins \d+, netrinos \d+, lives \d+)");
			return m[index].Groups[1].Value;
		}

		[Fact]
		public void StoreBuysCoinsWithNetrinosAndRefusesUnpaidPurchases()
		{
			var run = new HostRun();
			Seed(run, "int Qbucks 15", "int Coins 300", "int CoinDoubler 1");
			string o = run.RunWithServer(Enter + @"click Popup/Cancel Button
wait 1
screen
click 2 shop
wait 2
click Mysterybox_Coins
wait 1
click PopupBig/OK Button
wait 1
screen
click Popup/OK Button
wait 1
screen
click Popup/OK Button
wait 2
screen
click Popup/Cancel Button
click 2 shop
wait 1
click Tab1
wait 1
click Coins_S
wait 1
click PopupBig/OK Button
wait 2
screen
click Popup/Cancel Button
click Tab3
wait 1
click Watch_Ad_Box
wait 2
click MysteryBox_2
wait 6
screen
click Popup/OK Button
wait 2
click Tab2
wait 1
screen
click Netrinos_S
wait 1
click PopupBig/OK Button
wait 2
screen");
			// the header shows the saved balances; the store lists its data by tab
			Assert.Contains("[label] NGUI/CurrencyPane/Chipcoins/Label: 300", o);
			Assert.Contains("[label] NGUI/CurrencyPane/Neutrinos/Label: 15", o);
			Assert.Contains("MiscTab/Watch_Ad_Box/itemNameLabel: Free box", o);
			Assert.Contains("ChipcoinTab/Coins_S/itemDescLabel: 1000 coins", o);
			Assert.Contains("NetrinoTab/Netrinos_S/itemDescLabel: 100 netrinos", o);
			// short of coins: netrinos instead (18 of 15), then the out-of-netrinos pack, unpaid
			Assert.Contains("Popup/Body: You need 700 more coins. Pay 18 netrinos instead?", o);
			Assert.Contains("Popup/Header: Not enough netrinos", o);
			Assert.Contains("GoogleIAB.purchaseProduct netrinos_s: not paid", o);
			Assert.Contains("Popup/Body: Purchase failed: no payment was made.", o);
			// The refused purchases leave the seeded balances as they were.
			Assert.Equal("coins 300, netrinos 15, lives 5", State(o, 3));
			// 1000 coins for 10 netrinos, doubled
			Assert.Equal("coins 2300, netrinos 5, lives 5", State(o, 4));
			// the watched ad opens a free mystery box
			Assert.Contains("Advertisement shown: rewardedVideoZone", o);
			Assert.Contains("[screen] open Screen - MysteryBoxes", o);
			Assert.Contains("Popup/Header: You got", o);
			// the store's real-money item: unpaid, balances unchanged
			Assert.Equal(2, Regex.Matches(o, "purchaseProduct netrinos_s: not paid").Count);
			// The unpaid real-money purchase leaves the balances between these two dumps
			// unchanged.
			Assert.Equal(State(o, 6), State(o, 7));
		}

		[Fact]
		public void MysteryBoxFirstPickIsFreeNextCostsNetrinos()
		{
			var run = new HostRun();
			Seed(run, "int Qbucks 15", "int Coins 0");
			var server = run.StartServer();
			string o;
			try
			{
				// the daily reward opens three boxes
				o = run.Run(Enter + @"click Popup/Cancel Button
wait 1
click dailyRewardButton
wait 2
screen
click MysteryBox_1
wait 6
screen
click Popup/OK Button
wait 2
screen
click MysteryBox_2
wait 1
screen
click Popup/OK Button
wait 6
screen
click Popup/OK Button
wait 2
screen");
			}
			finally { HostRun.StopServer(server); }
			Assert.Contains("descLabel: Pick a box, the first one is free!", o);
			// The free first pick has charged nothing.
			Assert.Equal("coins 0, netrinos 15, lives 5", State(o, 1));
			AssertPrizeGranted(o, 1, 2);
			Assert.Contains("Popup/Resource Body: Open this box for 10 netrinos?", o);
			// The second pick costs 10 netrinos between these two dumps.
			Assert.Equal(Netrinos(State(o, 2)) - 10, Netrinos(State(o, 4)));
			AssertPrizeGranted(o, 4, 5);
		}

		static int Coins(string state) => int.Parse(Regex.Match(state, @"coins (\d+)").Groups[1].Value);
		static int Netrinos(string state) => int.Parse(Regex.Match(state, @"netrinos (\d+)").Groups[1].Value);

		// The prize popup shown before collecting (state index `before`) is what the balances gain (`after`).
		static void AssertPrizeGranted(string o, int before, int after)
		{
			MatchCollection prizes = Regex.Matches(o, @"Popup/Resource Body: (\d+) (coins|netrinos)!");
			// State index 1 goes with the first prize popup; any other index uses the last one.
			Match prize = prizes[before == 1 ? 0 : prizes.Count - 1];
			int qty = int.Parse(prize.Groups[1].Value);
			string b = State(o, before), a = State(o, after);
			if (prize.Groups[2].Value == "coins")
				Assert.Equal(Coins(b) + qty, Coins(a));
			else
				Assert.Equal(Netrinos(b) + qty, Netrinos(a));
		}

		[Fact]
		public void FailedLevelTakesALifeAndOutOfLivesOffersRefills()
		{
			var run = new HostRun();
			// One life, with the last play saved as now.
			Seed(run, "int Qbucks 25", "int lives 1", "string lastPlayString " + DateTime.Now.ToString());
			// Quitting from the pause screen fails the level, which takes a life.
			const string failLevel = "click World 0/0\nwait 3\nclick PauseButton\nwait 1\nclick Screen - Pause/Quit\nwait 4\n";
			string o = run.Run(Enter + failLevel + @"screen
click Screen - Level fail/Close
wait 2
click World 0/0
wait 2
screen
click BuyLivesIAP
wait 2
screen
click Popup/Cancel Button
wait 1
click World 0/0
wait 1
click WatchVideo
wait 2
screen
" + failLevel + @"click Screen - Level fail/Retry
wait 2
click BuyLives
wait 1
click Popup/OK Button
wait 2
screen");
			Assert.Contains("Life consumed", o);
			Assert.Equal("coins 0, netrinos 25, lives 0", State(o, 0));
			Assert.Contains("[screen] open Screen - Out of lives", o);
			// Timer minutes from 20 to 30 count down a recharge period of up to 30 minutes.
			Assert.Matches(@"Screen - Out of lives/timerUILabel: (2\d|30):\d\d", o);
			Assert.Contains("GoogleIAB.purchaseProduct clickboom_fulllives_purchaseiap: not paid", o);
			Assert.Equal("coins 0, netrinos 25, lives 0", State(o, 2));
			Assert.Contains("Advertisement shown: rewardedVideoZone", o);
			// The watched video gives one life.
			Assert.Equal("coins 0, netrinos 25, lives 1", State(o, 3));
			// A full refill to 5 lives costs 20 of the 25 netrinos.
			Assert.Equal("coins 0, netrinos 5, lives 5", State(o, 4));
			Assert.Contains("int\tlives\t5", run.Prefs());
		}

		// ---- in process: the rules the jobs rest on

		static void Game(string prefs)
		{
			FreshPrefs();
			// prefs is a comma-separated list of key=value integers; null seeds nothing.
			if (prefs != null) foreach (string kv in prefs.Split(','))
				{
					string[] p = kv.Split('=');
					PlayerPrefs.SetInt(p[0], int.Parse(p[1]));
				}
			GameObject root = new GameObject("StoreTests");
			// Inactive, so the singletons are installed without their Unity lifecycle callbacks
			// running.
			root.SetActive(false);
			Statistics.globalStats = root.AddComponent<Statistics>();
			NGUIManager.instance = root.AddComponent<NGUIManager>();
			NGUIManager.SceneBank = null;
			Logic.mainLogic = root.AddComponent<Logic>();
			SocialManager.instance = root.AddComponent<SocialManager>();
			AchievementManager.instance = root.AddComponent<AchievementManager>();
			OutOfNetrinosHandler.instance = null;
		}

		[Theory]
		[InlineData(15, 10, true, 5)]
		[InlineData(10, 10, true, 0)]
		[InlineData(5, 10, false, 5)]
		public void NetrinosAreSpentOnlyWhenEnoughAreHeld(int held, int cost, bool spent, int left)
		{
			Game("Qbucks=" + held);
			Assert.Equal(spent, Statistics.globalStats.RemoveNetrinos(cost, true));
			Assert.Equal(left, PlayerPrefs.GetInt("Qbucks"));
		}

		[Fact]
		public void PaidPurchaseGrantsTheItemOnce()
		{
			Game("Qbucks=0");
			GameObject go = new GameObject("InAppHandler");
			InAppHandler iap = go.AddComponent<InAppHandler>();
			try
			{
				EngineHost.Frame();
				// Two frames let the handler set itself up before the purchase.
				EngineHost.Frame();
				iap.storeAction = () => Statistics.globalStats.AddNetrinos(100);
				// Makes the next purchase succeed instead of ending unpaid.
				GoogleIAB.TestPaysNextPurchase(true);
				iap.purchaseItem("Netrinos_S", "netrinos_s");
				for (int i = 0; i < 3; i++) EngineHost.Frame();
			}
			finally { go.SetActive(false); }
			Assert.Equal(100, PlayerPrefs.GetInt("Qbucks"));
			Assert.Equal(1, PlayerPrefs.GetInt("paid_before"));
			// The action is cleared after it runs, so the same purchase can't grant it again.
			Assert.Null(iap.storeAction);
		}

		[Theory]
		[InlineData(false, 1000)]
		[InlineData(true, 2000)]
		public void CoinDoublerDoublesCoinsGained(bool doubler, int saved)
		{
			Game("Coins=0");
			// The flag is static, so the finally block turns it off for other tests.
			Statistics.coinDoubler = doubler;
			try { Assert.Equal(saved, Statistics.globalStats.AddCoins(1000)); }
			finally { Statistics.coinDoubler = false; }
			Assert.Equal(saved, PlayerPrefs.GetInt("Coins"));
		}

		[Theory]
		[InlineData(0, 10, 0, "^(19|20):\\d\\d$")]
		[InlineData(1, 65, 3, "^(24|25):\\d\\d$")]
		[InlineData(3, 100, 5, null)]
		[InlineData(5, 0, 5, "^$")]
		public void LivesComeBackOnePerRechargePeriodUpToTheMaximum(int lives, int minutesAgo, int now, string timer)
		{
			Game("lives=" + lives);
			PlayerPrefs.SetString("lastPlayString", DateTime.Now.AddMinutes(-minutesAgo).ToString());
			LivesManager.initiate();
			string shown = LivesManager.countDownText();
			if (timer != null) Assert.Matches(timer, shown);
			Assert.Equal(now, LivesManager.playerLives());
			Assert.Equal(now, PlayerPrefs.GetInt("lives"));
		}

		[Fact]
		public void LosingALifeFromFullStartsTheCountdown()
		{
			Game("lives=5");
			// When lives are full the old play time doesn't count; losing a life starts a new
			// period from now.
			PlayerPrefs.SetString("lastPlayString", DateTime.Now.AddHours(-5).ToString());
			LivesManager.initiate();
			Assert.True(Statistics.globalStats.RemoveLife());
			Assert.Equal(4, PlayerPrefs.GetInt("lives"));
			Assert.Matches("^(29|30):\\d\\d$", LivesManager.countDownText());
			Assert.Equal(4, LivesManager.playerLives());
		}

		[Fact]
		public void TheRechargeCountdownKeepsItsElapsedTimeWhenAskedAgainAndAfterALossAndARestart()
		{
			Game("lives=1");
			// Saved in the invariant culture, unlike the other tests' date strings.
			PlayerPrefs.SetString("lastPlayString", DateTime.Now.AddMinutes(-65).ToString(System.Globalization.CultureInfo.InvariantCulture));
			LivesManager.initiate();
			LivesManager.countDownText();
			// two periods are credited; the third has run 5 minutes
			Assert.Matches("^(24|25):\\d\\d$", LivesManager.countDownText());
			// Losing a life takes 3 down to 2, and initiating again keeps the 5 minutes already
			// run.
			LivesManager.looseLife();
			LivesManager.initiate();
			Assert.Matches("^(24|25):\\d\\d$", LivesManager.countDownText());
			Assert.Equal(2, LivesManager.playerLives());
		}

		[Fact]
		public void TheToolbarShowsTheBalancesWithoutAnNGUIManager()
		{
			Game("Coins=120,Qbucks=7");
			// Without an NGUIManager, Show has to read the balances by itself.
			NGUIManager.instance = null;
			GameObject bar = new GameObject("Toolbar");
			ToolbarManager toolbar = bar.AddComponent<ToolbarManager>();
			toolbar.CoinDisplay = Child(bar, "Coins");
			toolbar.LifeDisplay = Child(bar, "Lives");
			toolbar.HardCurrencyDisplay = Child(bar, "Netrinos");
			toolbar.coinsCounter = toolbar.CoinDisplay.AddComponent<TextMesh>();
			toolbar.hardcurrencyCounter = toolbar.HardCurrencyDisplay.AddComponent<TextMesh>();
			try
			{
				ToolbarManager.Show();
				Assert.Equal("120", toolbar.coinsCounter.text);
				Assert.Equal("7", toolbar.hardcurrencyCounter.text);
			}
			finally
			{
				// The static shared toolbar is cleared so later tests don't find this one.
				ToolbarManager.sharedManager = null;
				UnityEngine.Object.Destroy(bar);
				EngineHost.Frame();
			}
		}

		// The netrino effect shows a hidden currency pane for its flight and hides it again once it has ended.
		[Fact]
		public void NetrinoEffectPutsAHiddenCurrencyPaneBack()
		{
			Game(null);
			GameObject pane = new GameObject("CurrencyPane");
			GameObject icon = Child(pane, "Neutrinos/Icon");
			icon.AddComponent<UITexture>();
			NetroliumReward reward = icon.AddComponent<NetroliumReward>();
			// One empty curve serves for all four animated values.
			reward.movement = reward.offset = reward.size = reward.rotation = new AnimationCurve();
			// A frame lets the reward component start while its pane is still active.
			EngineHost.Frame();
			pane.SetActive(false);

			NetroliumReward.PlayNetroliumEffect(1, Vector2.zero);
			Assert.True(pane.activeSelf);
			// 150 frames give the effect time to finish and hide the pane again.
			for (int i = 0; i < 150; i++) EngineHost.Frame();

			Assert.False(pane.activeSelf);
		}
	}
}
