using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J3 team selection, J7 the characters' powers.
	public class TeamTests
	{
		// level 14, the map's first level with team selection (the levels before it play with a forced team)
		const string ToTeamSelection = "wait 8\ntap TitleCube\nwait 6\nclick World 0/14\nwait 3\n";
		const string FaceTaps = "tap 62 826\ntap 320 826\ntap 578 826\ntap 62 568\ntap 320 568\ntap 578 568\ntap 62 310\ntap 320 310\ntap 578 310\n";
		static readonly Dictionary<string, int> Colours = new Dictionary<string, int> {
			{ "00_E_ORANGE", 6 }, { "02_E_RED", 0 }, { "01_PRIMER_BLUE", 2 }, { "04_PRIMER_RED", 0 }, { "03_OC_GREEN", 1 }, { "06_OC_RED", 0 } };

		// A returning player who has won every level before level 14 and opened the friend gate, with these characters
		// unlocked (their saved level, which the roster reads).
		static void Seed(HostRun run, int coins, params string[] unlocked)
		{
			string text = "int\tlives\t5\nint\tgatekey_1_3\t1\nint\tQbucks\t75\nint\tCoins\t" + coins + "\n";
			foreach (string badge in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "gift:9", "unlock:02ERED", "11", "unlock:01PRIMERBLUE", "unlock:03OCGREEN" })
				text += "int\tlevelscore:" + badge + ":points\t5000\n";
			foreach (string key in unlocked) text += "int\tqooblevel_" + key + "\t1\n";
			run.Seed(text);
		}

		static string Portrait(string screen, string path)
		{
			Match m = Regex.Match(screen, Regex.Escape(path) + @"/Portrait: (\S+)");
			Assert.True(m.Success, path + " shows no character in:\n" + screen);
			return m.Groups[1].Value;
		}

		static string Reel(int i) { return "Team Selection/SlotMachine/HireSlot_" + i; }

		// The bonus bot the three picks call for.
		static string Bot(string screen)
		{
			int colours = Enumerable.Range(1, 3).Select(i => Colours[Portrait(screen, Reel(i))]).Distinct().Count();
			return colours == 1 ? "BOT_CHROMABOMB" : colours == 2 ? "BOT_WILDCARD" : "BOT_BLOCKPOP";
		}

		[Fact]
		public void ReelsLandOnUnlockedCharactersRespinForCoinsAndPlayHiresTheTeam()
		{
			var run = new HostRun();
			Seed(run, 40, Colours.Keys.ToArray());
			string[] s = Screens(run.Run(ToTeamSelection + "click Play\nwait 8\nscreen\nclick HireSlot_1/SpinButton\nwait 6\nscreen\n"
				+ "click HireSlot_2/SpinButton\nwait 1\nscreen\nclick Popup/OK Button\nwait 6\nscreen\nclick StartButton\nwait 3\nscreen"));
			Assert.Contains("active: Screen - Map, Screen - Team Selection", s[0]);
			string[] first = Enumerable.Range(1, 3).Select(i => Portrait(s[0], Reel(i))).ToArray();
			Assert.Contains(first[0], new[] { "00_E_ORANGE", "02_E_RED" });
			Assert.Contains(first[1], new[] { "01_PRIMER_BLUE", "04_PRIMER_RED" });
			Assert.Contains(first[2], new[] { "03_OC_GREEN", "06_OC_RED" });
			Assert.Equal(Bot(s[0]), Portrait(s[0], Reel(4)));
			// a respin costs its price in coins and lands on the class's other character; the bot follows
			Assert.Contains("HireSlot_1/SpinButton/Label: 30", s[0]);
			Assert.Contains("coins 10, netrinos 75", s[1]);
			Assert.NotEqual(first[0], Portrait(s[1], Reel(1)));
			Assert.Equal(Bot(s[1]), Portrait(s[1], Reel(4)));
			// short of coins: netrinos are offered for the missing ones, and paying spins the reel
			Assert.Contains("Popup/Body: You need 20 more coins. Pay 1 netrinos instead?", s[2]);
			Assert.Equal(first[1], Portrait(s[2], Reel(2)));
			Assert.Contains("coins 0, netrinos 74", s[3]);
			Assert.NotEqual(first[1], Portrait(s[3], Reel(2)));
			// Play starts the level with the team on the podiums
			Assert.Contains("scene: Game", s[4]);
			for (int i = 0; i < 4; i++)
				Assert.Equal(Portrait(s[3], Reel(i + 1)), Portrait(s[4], "Podiums/Slot " + i));
		}

		[Fact]
		public void ProWeaponTokensSuperchargeAndATappedBotPowerThroughTheHost()
		{
			var run = new HostRun();
			Seed(run, 300, "02_E_RED", "01_PRIMER_BLUE", "03_OC_GREEN");
			string o = run.Run(ToTeamSelection + "click PowerWeap alp\nwait 1\nclick Popup/OK Button\nwait 1\nscreen\n"
				+ "click PowerWeap alp\nwait 1\nscreen\nclick PowerWeap alp\nwait 1\nscreen\n"
				+ "click Play\nwait 8\nclick HireSlot_1/Supercharge\nwait 1\nscreen\nclick StartButton\nwait 31\nscreen\n"
				+ "tap Slot 3\nwait 1\nscreen\n" + FaceTaps + "wait 1\nscreen\nprefs");
			string[] s = Screens(o);
			// a pack of three for 15 netrinos; the tap that bought it spends one, a tap refunds it, another spends it
			Assert.Contains("netrinos 60", s[0]);
			Assert.Contains("PowerWeap alp/Label: 2", s[0]);
			Assert.Contains("PowerWeap alp/Label: 3", s[1]);
			Assert.Contains("PowerWeap alp/Label: 2", s[2]);
			// supercharge at team selection costs its price (250 coins)
			Assert.Contains("coins 50, netrinos 60", s[3]);
			Assert.Contains("[sound] ccb_char_e_super_PowerActivated", o);
			Assert.Equal("BOT_BLOCKPOP", Portrait(s[3], Reel(4)));
			// the bot charges by itself; tapped when full it scores its deploy points and arms its block popper
			Assert.Contains("Podiums/Slot 3/PowerCircle: 100%", s[4]);
			Assert.Contains("score 0,", s[4]);
			Assert.Contains("score 300,", s[5]);
			// a tap on a lone block pops it with the power (the bot's one use), charging the character of its colour
			Assert.Contains("[sound] ccb_char_b_supergun0_PlantWildcard", o);
			Assert.True(Number(s[6], @"score (\d+),") > 300, s[6]);
			Assert.True(Enumerable.Range(0, 3).Any(i => Number(s[6], "Slot " + i + @"/PowerCircle: (\d+)%") > 0), s[6]);
			Assert.True(Number(s[6], @"Slot 3/PowerCircle: (\d+)%") < 100, s[6]);
			Assert.Contains("[prefs] proweapontokens_alp = 2", o);
		}

		// A new player wins level 1 (its forced team) and comes back in a later run: level 2 plays with the forced team
		// from the map data, though no character is saved as unlocked.
		[Fact]
		public void ReturningPlayerEntersLevel2WithATeam()
		{
			var run = new HostRun();
			run.Run("wait 8\ntap TitleCube\nwait 6\ntap 320 100\nwait 4\ntap 320 568\nwait 70");
			Assert.Contains("levelscore:1:points", run.Prefs());
			string[] s = Screens(run.Run("wait 8\ntap TitleCube\nwait 6\nclick World 0/1\nwait 3\nclick Play\nwait 8\nclick StartButton\nwait 5\nscreen"));
			Assert.Contains("scene: Game", s[0]);
			string[] team = { "00_E_ORANGE", "01_PRIMER_BLUE", "03_OC_GREEN", "BOT_BLOCKPOP" };
			for (int i = 0; i < 4; i++)
				Assert.Equal(team[i], Portrait(s[0], "Podiums/Slot " + i));
			Assert.DoesNotContain("qooblevel_", run.Prefs());
		}

		// ---- in-process: the rules the jobs rest on ----

		static GameObject Off(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static Talbenia Character(string key, string cls, int colour, string ability, float strength, float duration, int deploy)
		{
			Talbenia t = new Talbenia { CharacterKey = key, talbeniaClass = cls, loveColor = colour, abilityKey = ability, abilityStrength = strength,
				abilityDuration = duration, usesCharges = duration == 0, deployScore = deploy, chargePerBlock = 10, chargeCap = 100, chargeCap_base = 100,
				isRobotic = cls == "bin" };
			TalbeniaRendererState art = new TalbeniaRendererState();
			t.artContainer = new TalbeniaStatesContainer { name = key, idle = art, charged = art, deployed = art, zapped = art, locked = art };
			return t;
		}

		static void Set(Type t, string field, object value)
		{
			t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).SetValue(null, value);
		}

		// What a character in play reaches: the handler with the team in its class slots, the logic and score flash,
		// the managers it reports to, the audio players it stops, a turn-based level.
		static void InPlay(params Talbenia[] team)
		{
			FreshPrefs();
			GameObject root = new GameObject("TeamTests");
			NGUIManager.instance = root.AddComponent<NGUIManager>();
			new GameObject("ScoreFlash").AddComponent<ScoreFlash>().transform.parent = root.transform;
			new GameObject("Background", typeof(MeshRenderer)).AddComponent<LevelBackground>();
			GameObject off = Off("off");
			TalbeniaHandler.mainHandler = off.AddComponent<TalbeniaHandler>();
			Logic.mainLogic = off.AddComponent<Logic>();
			Logic.mainLogic.talbeniaHandler = TalbeniaHandler.mainHandler;
			Logic.mainLogic.holder = new CubeHolder();
			typeof(Logic).GetField("scoreTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Logic.mainLogic, 10f);
			AchievementManager.instance = off.AddComponent<AchievementManager>();
			ParticleEffectManager._instance = off.AddComponent<ParticleEffectManager>();
			ParticleEffectManager._instance.gainChargeParticleSystems = new ParticleSystem[4];
			Set(typeof(Rotator), "sRotator", off.AddComponent<Rotator>());
			var players = new Dictionary<string, AudioPlayer>();
			foreach (string v in new[] { "e", "p", "g", "b" })
				players["ccb_char_" + v + "_MeterFilledLoop"] = new GameObject(v, typeof(AudioSource)).AddComponent<AudioPlayer>();
			Set(typeof(AudioSystem), "playerLib", players);
			CubeManager.currentCubes = new Cube[0];
			LevelManager.activeLevel = GameModeManager.node = new MapNode { levelLimit = LevelLimits.Turnbased, secondGoalActivation = "" };
			GameModeManager.turnsLeft = 10;
			foreach (string k in new[] { "alp", "prim", "clock", "bin" })
				ChargeCharacter.chargeActivation[k] = PowerWeapCharacter.chargeActivation[k] = false;
			TalbeniaManager.TalbeniaCollection = new Dictionary<string, Talbenia>();
			TalbeniaHandler.talbeniaSlotHired = new Talbenia[4];
			foreach (Talbenia t in team)
			{
				TalbeniaManager.TalbeniaCollection[t.CharacterKey] = t;
				t.hireSlotIndex = t.teamOrder = Array.IndexOf(new[] { "alp", "prim", "clock", "bin" }, t.talbeniaClass);
				TalbeniaHandler.talbeniaSlotHired[t.hireSlotIndex] = t;
				t.chargeReadyArrow = Off("arrow").AddComponent<ChargeReadyNotifier>();
				t.chargeReadyArrow.uit = t.chargeReadyArrow.gameObject.AddComponent<UITexture>();
			}
		}

		// One colour in the team calls the chromabomb bot, two the wildcard, three the block popper; an empty reel counts
		// as a colour of its own. The bot handed back carries its power.
		[Theory]
		[InlineData(2, 2, 2, "BOT_CHROMABOMB", "chromabomb")]
		[InlineData(2, 2, 5, "BOT_WILDCARD", "wildcard")]
		[InlineData(0, 1, 2, "BOT_BLOCKPOP", "blockpop")]
		[InlineData(2, 2, -1, "BOT_WILDCARD", "wildcard")]
		public void BonusBotFollowsTheNumberOfColours(int a, int b, int c, string bot, string power)
		{
			InPlay();
			foreach (string k in new[] { "BOT_CHROMABOMB", "BOT_WILDCARD", "BOT_BLOCKPOP" })
				TalbeniaManager.TalbeniaCollection[k] = Character(k, "bin", 5, "unknown", 1, 0, 300);
			GameObject off = Off("machine");
			TalbeniaSlotMachine machine = off.AddComponent<TalbeniaSlotMachine>();
			for (int i = 0; i < 3; i++) machine.slots[i] = off.AddComponent<TalbeniaSlotSpin>();
			machine.binaryGunLabel = off.AddComponent<UILabel>();
			TalbeniaSlotMachine.instance = machine;
			Talbenia[] picks = new[] { a, b, c }.Select((col, i) => col < 0 ? null : Character("c" + i, "alp", col, "scoremulti", 2, 8, 500)).ToArray();

			string key = TalbeniaSlotMachine.calculateBinary(picks[0], picks[1], picks[2]);

			Assert.Equal(bot, key);
			Assert.Equal(power, TalbeniaManager.TalbeniaCollection[key].abilityKey);
		}

		// A respin is priced by how many characters the reel has already shown: the first at Respin_1, dearer after.
		[Theory]
		[InlineData(6, 3, 50)]
		[InlineData(15, 0, 100)]
		public void RespinPriceRisesWithTheCharactersShown(int start, int left, int price)
		{
			GameObject off = Off("team");
			TeamSelectSetup setup = off.AddComponent<TeamSelectSetup>();
			typeof(TeamSelectSetup).GetField("respinPrices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(setup, new[] { 30, 40, 50, 60, 80, 100 });
			TalbeniaSlotSpin reel = off.AddComponent<TalbeniaSlotSpin>();
			reel.startChoices = start;
			reel.choices = left;
			Assert.Equal(price, setup.GetRespinPriceForTalbeniaSlot(reel));
		}

		// Popped blocks charge a character only in its own colour, rounded up per block and never past its cap (raised by the
		// charge upgrade when supercharged); nothing while its power runs; bots are not charged by blocks.
		[Theory]
		[InlineData("alp", 2, 3, 0f, false, false, 29f)]
		[InlineData("alp", 1, 3, 0f, false, false, 0f)]
		[InlineData("alp", 2, 9, 50f, false, false, 100f)]
		[InlineData("alp", 2, 3, 0f, true, false, 0f)]
		[InlineData("alp", 2, 9, 100f, false, true, 150f)]
		[InlineData("bin", 2, 3, 0f, false, false, 0f)]
		public void BlocksOfItsColourChargeACharacterUpToItsCap(string cls, int colour, int blocks, float start, bool running, bool supercharged, float charge)
		{
			Talbenia t = Character("c", cls, 2, "scoremulti", 2, 8, 500);
			t.chargePerBlock = 9.5f;
			InPlay(t);
			t.charge = start;
			t.powerActive = running;
			ChargeCharacter.chargeActivation[cls] = supercharged;
			UpgradesManager.upgradeMultiplier["charge_upgrade_" + CoreUpgrades.myLevelValue("charge")] = 1.5f;

			TalbeniaHandler.mainHandler.Charge(colour, blocks);

			Assert.Equal(charge, t.charge);
		}

		// Tapping a character does nothing until its meter is full; then it scores its deploy points (more when
		// supercharged) and its power works: the score multiplier on its colour's matches, the clock freeze (extra turns
		// in a turn-based level), and a bot's one use of its cube power.
		[Theory]
		[InlineData("alp", "scoremulti", false, false, 0)]
		[InlineData("alp", "scoremulti", true, false, 500)]
		[InlineData("alp", "scoremulti", true, true, 750)]
		[InlineData("clock", "clockfreeze", true, false, 500)]
		[InlineData("bin", "wildcard", true, false, 300)]
		[InlineData("bin", "blockpop", true, false, 300)]
		[InlineData("bin", "chromabomb", true, false, 300)]
		public void TappingAFullCharacterUsesItsPower(string cls, string ability, bool full, bool supercharged, int deployPoints)
		{
			bool bot = cls == "bin";
			Talbenia t = Character("c", cls, 2, ability, bot ? 3 : 2, bot ? 0 : 5, bot ? 300 : 500);
			InPlay(t);
			t.charge = full ? 100 : 60;
			ChargeCharacter.chargeActivation[cls] = supercharged;
			UpgradesManager.upgradeMultiplier["deploybonus_upgrade_" + CoreUpgrades.myLevelValue("deploybonus")] = 1.5f;

			t.pokeToActivate();

			Assert.Equal(deployPoints, Logic.mainLogic.score);
			Assert.Equal(full, t.powerActive);
			if (!full) return;
			switch (ability)
			{
				case "scoremulti":
					Match(2, 100);
					Assert.Equal(deployPoints + 300, Logic.mainLogic.score);
					Match(1, 100);
					Assert.Equal(deployPoints + 400, Logic.mainLogic.score);
					break;
				case "clockfreeze":
					Assert.Equal(1f, TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, "clockfreeze"));
					Assert.Equal(15, GameModeManager.turnsLeft);
					break;
				default:
					Assert.Equal(1f, TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, ability));
					Assert.False(t.powerActive);
					Assert.Equal(0f, TalbeniaHandler.mainHandler.getCharacterAffectedStat(-1, ability));
					break;
			}
		}

		// A match's points, long after the last one (no quick-clear bonus).
		static void Match(int colour, int points)
		{
			typeof(Logic).GetField("scoreTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Logic.mainLogic, 10f);
			Logic.mainLogic.AddScore(3, colour, points);
		}

		// Leaving the pre-level screens gives back the token of each weapon switched on, but not once the level began.
		[Theory]
		[InlineData(true, 3)]
		[InlineData(false, 2)]
		public void SpentProWeaponTokensComeBackUnlessTheLevelStarted(bool cancellable, int tokens)
		{
			InPlay();
			PowerWeapCharacter.chargeActivation["alp"] = true;
			PowerWeapCharacter.chargeTokens["alp"] = 2;
			PowerWeapCharacter.tokensCanBeCancelled = cancellable;

			PowerWeapCharacter.cancelTokenspent();

			Assert.Equal(tokens, PowerWeapCharacter.chargeTokens["alp"]);
			Assert.Equal(!cancellable, PowerWeapCharacter.chargeActivation["alp"]);
			Assert.Equal(cancellable ? 3 : 0, PlayerPrefs.GetInt("proweapontokens_alp"));
		}

		// The first showing of team selection asks for the team data once (without the server stand-in, each such
		// request fails once), not again from Start.
		[Fact]
		public void FirstShowingOfTeamSelectionLoadsItsDataOnce()
		{
			var run = new HostRun();
			Seed(run, 40, Colours.Keys.ToArray());
			string o = run.Run(ToTeamSelection + "click Play\nwait 1");
			Assert.Single(Regex.Matches(o.Substring(o.IndexOf("[screen] open Screen - Team Selection")), "WWW error"));
		}

		// A respun reel whose fate character has already landed (and left the reel) lands on a character it still
		// holds, and that one leaves the reel.
		[Fact]
		public void ARespunReelLandsOnlyOnCharactersItStillHolds()
		{
			GameObject off = Off("reel");
			TeamSelectSetup.Instance = off.AddComponent<TeamSelectSetup>();
			TeamSelectSetup.Instance.spinLabel = Child(off, "Start/Label").AddComponent<UILabel>();
			TalbeniaSlotMachine.instance = off.AddComponent<TalbeniaSlotMachine>();
			TalbeniaManager.TalbeniaCollection = new Dictionary<string, Talbenia>();
			TalbeniaSlotSpin reel = off.AddComponent<TalbeniaSlotSpin>();
			reel.talbeniaKeys = new List<string> { "B", "C" };
			reel.fateCharacter = Character("A", "alp", 2, "scoremulti", 2, 8, 500);
			reel.fateForce = 100;
			reel.shownCharName = "B";
			reel.spinning = true;

			typeof(TalbeniaSlotSpin).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(reel, null);

			Assert.Equal("B", reel.shownCharName);
			Assert.Equal(new[] { "C" }, reel.talbeniaKeys);
		}

		// ---- the level's end, the portal, board colours, the roster and the bonus HUD ----

		// At the level's end each character's leftover charge is paid to that character once its meter has drained,
		// after the payout loop has gone on to the others.
		[Fact]
		public void LeftoverChargeIsPaidToItsOwnCharacterAfterTheLoop()
		{
			Talbenia a = Character("a", "alp", 2, "none", 2, 5, 500), p = Character("p", "prim", 0, "none", 2, 5, 500);
			InPlay(a, p);
			a.prog = 180;
			p.prog = 90;
			a.pointsPerSparecharge = 10;
			p.pointsPerSparecharge = 40;
			a.talbeniaPortrait = p.talbeniaPortrait = new GameObject("portrait");
			GameObject cam = new GameObject("UI Camera", typeof(Camera), typeof(UICamera));
			ParticleEffectManager._instance = null;
			HudCommander.instance = Off("hud").AddComponent<HudCommander>();
			System.Collections.IEnumerator drain = Off("timer").AddComponent<GameTimer>().DrainLeftCharge();
			while (drain.MoveNext()) { }

			int[] scores = new[] { a, p }.Select(t =>
			{
				typeof(Logic).GetField("scoreTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Logic.mainLogic, 10f);
				((Action)typeof(Talbenia).GetField("onDischargeComplete", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t))();
				return Logic.mainLogic.score;
			}).ToArray();
			cam.SetActive(false);

			Assert.Equal(new[] { 500, 1500 }, scores);
			Assert.Equal(0f, a.prog + p.prog);
		}

		// A used portal drains over its drain time and can be used again.
		[Fact]
		public void UsedPortalDrainsAndCanBeUsedAgain()
		{
			EngineHost.RegisterPrefab("PortalActivationRing", () => new GameObject("PortalActivationRing", typeof(MeshRenderer)));
			GameObject go = Off("Portal");
			Child(go, "Atom").AddComponent<Revolve>();
			Portal portal = go.AddComponent<Portal>();
			portal.smoke = Child(go, "Smoke");
			portal.stand = Child(go, "Stand");
			portal.electricity = Child(go, "Electricity");
			go.SetActive(true);
			GameStateManager.state = GameState.PLAY;
			portal.charge = 1;

			portal.Activate();
			Wait(1.1f);
			bool drained = !portal.draining;
			portal.charge = 1;
			portal.Activate();
			go.SetActive(false);

			Assert.True(drained);
			Assert.True(portal.draining);
		}

		// The board's colours come from the team, also with the primer's or the clock's slot empty.
		[Theory]
		[InlineData(2, 2, -1, 1, 4)]
		[InlineData(2, -1, 1, 2, 1)]
		public void BoardColoursFollowTheTeamWithASlotEmpty(int alp, int prim, int clock, int side, int colour)
		{
			var team = new List<Talbenia> { Character("a", "alp", alp, "none", 2, 5, 500) };
			if (prim >= 0) team.Add(Character("p", "prim", prim, "none", 2, 5, 500));
			if (clock >= 0) team.Add(Character("c", "clock", clock, "clockfreeze", 2, 5, 500));
			InPlay(team.ToArray());
			LevelManager.numberOfColors = 0;
			TalbeniaHandler.resetGameCaches();

			Assert.Equal(colour, TalbeniaHandler.mainHandler.colorForSide(side));
		}

		// A character of a class with no art of its own, and no art pack of its name, still loads, and the roster is ready.
		[Fact]
		public void CharacterWithoutArtLoadsAndTheRosterIsReady()
		{
			FreshPrefs();
			TalbeniaManager.TalbeniaCollection = new Dictionary<string, Talbenia>();
			TalbeniaManager.readyToPlay = false;
			TalbeniaHandler.mainHandler = null;
			MenuManager.mainMenuManager = null;
			Set(typeof(TalbeniaManager), "charactersJSON", SimpleJSON.JSON.Parse("{\"data\":[{\"talbenia.key\":\"x\",\"talbenia.name\":\"Guest\","
				+ "\"talbenia.artpack\":\"none\",\"talbenia.characterClass\":\"guest\",\"talbenia.primcol\":\"red\"}]}"));
			TalbeniaManager roster = Off("roster").AddComponent<TalbeniaManager>();
			roster.talbeniaTextures = new TalbeniaStatesContainer[0];

			System.Collections.IEnumerator load = roster.reloadCharacters();
			while (load.MoveNext()) { }

			Assert.True(TalbeniaManager.readyToPlay);
			Assert.Equal("Guest", TalbeniaManager.TalbeniaCollection["x"].Name);
		}

		// Bonus mode switched off and on again before its fade-out has ended keeps its HUD shown.
		[Fact]
		public void BonusModeBackOnBeforeItsFadeOutKeepsItsHud()
		{
			GameObject go = Off("Bonus");
			GameObject hud = Child(go, "BonusHud");
			hud.AddComponent<UITexture>();
			hud.AddComponent<TweenAlpha>().duration = 0.5f;
			KaiBonusModeHandler kai = go.AddComponent<KaiBonusModeHandler>();
			kai.hudBonusObjects = new List<GameObject> { hud };
			kai.cryptoBonusObjects = new List<GameObject>();
			KaiBonusModeHandler.isOn = false;
			go.SetActive(true);

			KaiBonusModeHandler.ToggleKaiBonusMode();
			KaiBonusModeHandler.ToggleKaiBonusMode();
			Wait(1f);
			bool shown = hud.activeSelf;
			go.SetActive(false);

			Assert.True(KaiBonusModeHandler.isOn);
			Assert.True(shown);
		}
	}
}
