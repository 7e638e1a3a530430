using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J11: the core screens (tiles, character info, pro-weapon packs, upgrade research).
	public class CoreTests
	{
		const string ToCore = "wait 8\ntap TitleCube\nwait 6\nclick 1 core\nwait 2\n";

		[Fact]
		public void CoreTilesInfoPagesProPackAndResearchThatOutlivesARestart()
		{
			var run = new HostRun();
			run.Seed("int\tlives\t5\nint\tCoins\t300\nint\tQbucks\t75\n");
			string o = run.Run(ToCore + "screen\nclick CoreButton(Clone)#3\nwait 2\nscreen\nclick Screen - Character Info/Close\nwait 1\n"
				+ "click CoreButton(Clone)#8\nwait 2\nclick Screen - Character Info/button\nwait 1\nclick Popup/OK Button\nwait 1\nscreen\n"
				+ "click Screen - Character Info/Close\nwait 1\nclick CoreButton(Clone)#1\nwait 2\nclick Upgrade bonuspoints/Button\nwait 5\nscreen\nprefs");
			string[] s = Screens(o);
			// upgrades, a tile per character class, the bots' weapons, the three pro weapons at 15 netrinos, supercharge
			Assert.Equal(11, Regex.Matches(s[0], @"CoreButton\(Clone\)/itemNameLabel").Count);
			foreach (string key in new[] { "00_E_ORANGE", "01_PRIMER_BLUE", "03_OC_GREEN" })
				Assert.Contains("CoreButton(Clone)/Portrait: " + key, s[0]);
			Assert.Equal(3, Regex.Matches(s[0], @"CoreButton\(Clone\)/netrinoText: 15").Count);
			// a class tile opens that class's page
			Assert.Contains("Screen - Character Info/portrait: 01_PRIMER_BLUE", s[1]);
			Assert.Contains("Character Info/textLabel0: Primer", s[1]);
			// a pro-weapon pack: 15 netrinos for three tokens
			Assert.Contains("coins 300, netrinos 60", s[2]);
			Assert.Contains("[prefs] proweapontokens_alp = 3", o);
			// research of the first upgrade level for its coins (250, one minute): the timer runs down, the skip price shows
			Assert.Contains("active: Screen - Map, Screen - Core Upgrades", s[3]);
			Assert.Contains("coins 50, netrinos 60", s[3]);
			Assert.Matches(@"Upgrade bonuspoints/Countdown/Label: 5[4-6]s", s[3]);
			Assert.Contains("Upgrade bonuspoints/Button/Label: 2", s[3]);
			Assert.Contains("[prefs] bonuspointsLevel = 1", o);

			// after a restart the research still runs from its saved end time (moved to half an hour ahead, as `wait`
			// does not move the wall clock); skipping it takes its netrinos and ends it at once
			string prefs = run.Env["PLAYERPREFS_FILE"];
			File.WriteAllText(prefs, Regex.Replace(File.ReadAllText(prefs), @"(research_bonuspointsLevel\t)\d+", "${1}" + (Now() + 1800)));
			o = run.Run(ToCore + "click CoreButton(Clone)#1\nwait 2\nscreen\nclick Upgrade bonuspoints/Button\nwait 1\nscreen\nclick Popup/OK Button\nwait 1\nscreen\nprefs");
			s = Screens(o);
			Match left = Regex.Match(s[0], @"Upgrade bonuspoints/Countdown/Label: (\d+)m");
			Assert.True(left.Success, s[0]);
			Assert.InRange(int.Parse(left.Groups[1].Value), 25, 30);
			Assert.Contains("Popup/Resource Body: Finish this upgrade for 2 netrinos?", s[1]);
			Assert.Contains("coins 50, netrinos 58", s[2]);
			Assert.DoesNotContain("Countdown/Label", s[2]);
			Assert.Contains("Upgrade bonuspoints/Button/Label: 500", s[2]);
			Assert.Contains("[prefs] research_bonuspointsLevel = 0", o);
			Assert.Contains("[prefs] bonuspointsLevel = 1", o);
		}

		// ---- in-process: the research timing rules ----

		// A fresh prefs file with the player's coins and the upgrade's level; the managers research reports to.
		static void Prefs(int level, int coins)
		{
			FreshPrefs();
			PlayerPrefs.SetInt("bonuspointsLevel", level);
			PlayerPrefs.SetInt("Coins", coins);
			GameObject off = new GameObject("off");
			off.SetActive(false);
			Statistics.globalStats = off.AddComponent<Statistics>();
			Logic.mainLogic = off.AddComponent<Logic>();
			SocialManager.instance = off.AddComponent<SocialManager>();
			AchievementManager.instance = off.AddComponent<AchievementManager>();
			NGUIManager.instance = off.AddComponent<NGUIManager>();
		}

		// The progress dot of one level of the bonus-points upgrade, opened as the screen opens it.
		static CoreUpgrades Dot(int step)
		{
			GameObject row = new GameObject("row");
			GameObject dot = new GameObject("dot", typeof(UITexture));
			dot.SetActive(false);
			dot.transform.parent = row.transform;
			CoreUpgrades cu = dot.AddComponent<CoreUpgrades>();
			cu.upgradeType = "bonuspoints";
			cu.stepLevel = step;
			dot.SetActive(true);
			return cu;
		}

		static long Now()
		{
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		// Research is bought at the next level's coin price and runs for that level's time; the level is raised at once,
		// and the skip is then priced at the new level.
		[Theory]
		[InlineData(0, 250, 60, 2)]
		public void ResearchForCoinsRaisesTheLevelAndStartsItsTimer(int level, int price, int seconds, int skip)
		{
			Prefs(level, 2000);
			UpgradesManager.upgradeCoinPrices["bonuspoints_upgrade_" + (level + 1)] = price;
			UpgradesManager.upgradeTime["bonuspoints_upgrade_" + (level + 1)] = seconds;
			UpgradesManager.netrinosPrices["bonuspoints_upgrade_" + (level + 1)] = skip;
			CoreUpgrades dot = Dot(level + 1);

			dot.researchUpgrade();

			Assert.Equal(level + 1, PlayerPrefs.GetInt("bonuspointsLevel"));
			Assert.Equal(2000 - price, PlayerPrefs.GetInt("Coins"));
			Assert.Equal(seconds, CoreUpgrades.secondsLeft["bonuspoints"]);
			Assert.InRange(PlayerPrefs.GetInt("research_bonuspointsLevel") - Now(), seconds - 2, seconds);
			Assert.Equal(skip, CoreUpgrades.netrinosForUpgrade("bonuspoints"));
		}

		// Reopened after a restart, the dot of the current level reads the saved end time: time left while it is ahead,
		// finished once it has passed or when none was saved (skipped).
		[Theory]
		[InlineData(90, true)]
		[InlineData(-30, false)]
		[InlineData(null, false)]
		public void ARestartReadsTheSavedEndTime(int? endsIn, bool running)
		{
			Prefs(2, 0);
			if (endsIn.HasValue) PlayerPrefs.SetInt("research_bonuspointsLevel", (int)(Now() + endsIn.Value));

			Dot(2);

			float left = CoreUpgrades.secondsLeft["bonuspoints"];
			Assert.Equal(running, left > 0);
			if (endsIn.HasValue) Assert.InRange(left, endsIn.Value - 2, endsIn.Value);
		}

		[Theory]
		[InlineData(59, "59s")]
		[InlineData(125, "2m 5s")]
		[InlineData(3725, "1h 2m")]
		[InlineData(0, "")]
		public void CountdownShowsHoursMinutesOrSeconds(int seconds, string text)
		{
			Assert.Equal(text, CoreCountdownButton.GetStringForTimer(seconds));
		}

		// Dots awake one after another as the scene loads: a later dot keeps the running research's time left, and
		// opening the screen fills the current dot against its own level's research time (not the next level's).
		[Fact]
		public void LaterDotsKeepTheRunningResearchAndTheFillUsesItsLevelTime()
		{
			Prefs(1, 0);
			UpgradesManager.upgradeTime["bonuspoints_upgrade_1"] = 120;
			UpgradesManager.upgradeTime["bonuspoints_upgrade_2"] = 240;
			PlayerPrefs.SetInt("research_bonuspointsLevel", (int)(Now() + 90));

			CoreUpgrades current = Dot(1);
			Dot(2);
			Assert.InRange(CoreUpgrades.secondsLeft["bonuspoints"], 88, 90);

			current.gameObject.SetActive(false);
			current.gameObject.SetActive(true);
			Assert.Equal(120f, CoreUpgrades.researchTime["bonuspoints"]);
		}

		// A locked tile set up while its store tab is hidden stays hidden when the tab shows.
		[Fact]
		public void ALockedTileSetUpUnderAHiddenTabStaysHidden()
		{
			GameObject tab = new GameObject("tab");
			GameObject tile = Child(tab, "tile");
			Child(tile, "Portrait").AddComponent<PortraitRenderer>();
			CoreItem item = tile.AddComponent<CoreItem>();
			item.itemNameLabel = Child(tile, "name").AddComponent<UILabel>();
			item.colorBarRoot = Child(tile, "bar");
			item.pedestal = Child(tile, "pedestal").AddComponent<UITexture>();
			item.disableIfLocked = Child(tile, "unlocked");
			item.levelIndicator = Child(tile, "level").AddComponent<UILabel>();
			tab.SetActive(false);

			item.SetCoreItem("tile", Color.white, true, null);

			tab.SetActive(true);
			Assert.False(item.disableIfLocked.activeInHierarchy);
			tab.SetActive(false);
		}
	}
}
