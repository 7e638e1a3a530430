// Host: the "Preload_Logic" scene: the persistent managers (Logic root) and the NGUI root with every screen.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// The empty voice gives keys with a double underscore, such as "ccb_char__Charge".
		/// </summary>
		static readonly string[] CharVoices = { "", "e", "p", "g", "b" };
		/// <summary>
		/// Five voices times six clips give 30 character keys, each with its own player.
		/// </summary>
		static readonly string[] CharClips = { "Charge", "PowerActivated", "MeterFilledLoop", "MeterFilled", "PowerDown", "Greeting" };
		static readonly string[] Clips = {
			"ccb_char_any_FullSoNoCharge", "ccb_char_b_supergun0_PlantWildcard", "ccb_char_b_supergun1_PlantWildcard",
			"ccb_char_b_supergun2_PlantWildcard", "ccb_char_e_super_PowerActivated", "ccb_char_g_super_PowerActivated",
			"ccb_char_p_super_PowerActivated", "ccb_ingame_BlockLanding", "ccb_ingame_BonusSignAppear",
			"ccb_ingame_BonusSignAppear_EPowerMode", "ccb_ingame_CountDownOne", "ccb_ingame_ExtraBonusSignAppear",
			"ccb_ingame_LetsGo", "ccb_ingame_LevelFailed", "ccb_ingame_LevelTitle", "ccb_ingame_LevelWon",
			"ccb_ingame_RotateCube_End", "ccb_ingame_RotateCube_Loop", "ccb_ingame_RotateCube_Start",
			"ccb_ingame_RotateCube_Tick", "ccb_ingame_ScoreUp", "ccb_ingame_WonIngame", "ccb_ingame_WrongBlock",
			"ccb_ui_ActionNotAllowed", "ccb_ui_AlertTone", "ccb_ui_Buy", "ccb_ui_ChipCoin", "ccb_ui_Connect",
			"ccb_ui_GenericButtonPress", "ccb_ui_HomescreenButton", "ccb_ui_MysteryBoxOpen", "ccb_ui_Netroleum",
			"ccb_ui_ScrollList", "ccb_ui_StarFilled", "ccb_ui_UpgradeCharacter_Finished",
			"ccb_ui_UpgradeCharacter_Start", "ccb_ui_WindowClose", "ccb_ui_WindowOpen",
			"teltevan_ingame_LevelFailed", "teltevan_ui_Buy", "teltevan_ui_ChipCoin" };

		/// <summary>
		/// Shared across the build steps. BuildLogic sets logicRoot, BuildNGUI sets nguiRoot, and
		/// Hud sets hud, which Popups then reads. The order of the calls matters.
		/// </summary>
		static GameObject logicRoot, nguiRoot, hud;

		static void PreloadLogic()
		{
			// BuildLogic must run first: BuildNGUI reads Logic, Statistics and the talbeniaHandler
			// that BuildLogic registered or assigned.
			BuildLogic();
			BuildNGUI();
			Activate(logicRoot, nguiRoot);
		}

		static T M<T>(GameObject parent) where T : Component
		{
			// The child is named after the type, and registering it makes Fill point that type's
			// fields at this object instead of a blank one.
			T c = B.N(parent, typeof(T).Name).AddComponent<T>();
			Fill.Register(c);
			return c;
		}

		static void BuildLogic()
		{
			// The root stays inactive while it is built up, so the managers' Awake calls wait for
			// Activate.
			logicRoot = B.Root("Logic");
			Fill.Register(logicRoot.AddComponent<Profiler>());
			Logic logic = logicRoot.AddComponent<Logic>();
			Fill.Register(logic);
			Fill.Register(logicRoot.AddComponent<MenuManager>());
			CubeRenderer cr = logicRoot.AddComponent<CubeRenderer>();
			Fill.Register(cr);
			Fill.Register(logicRoot.AddComponent<GameStateManager>());
			Fill.Register(logicRoot.AddComponent<LevelManager>());
			Fill.Register(logicRoot.AddComponent<CubeSpawnAnimator>());
			// Set directly, since the renderer lives on the same object as Logic.
			logic.cuberenderer = cr;

			blockTemplate = Template("Block", typeof(MeshRenderer), typeof(BoxCollider), typeof(CubeFXRenderer));
			SixMaterials(blockTemplate);
			// The same template object is handed to the cube renderer as its cube.
			cr.cube = blockTemplate;

			M<Statistics>(logicRoot);
			M<MapManager>(logicRoot);
			M<SocialManager>(logicRoot);
			TalbeniaManager tm = M<TalbeniaManager>(logicRoot);
			// the characters' art packs: the class packs (indexes 0, 2, 3, 4 are the fallbacks the code uses),
			// then one per character; their frames come from the media host (CDNManager)
			string[] art = { "alp", "nya", "primer", "overclocker", "binary", "alp_orange", "alp_red", "primer_blue",
				"primer_red", "overclocker_green", "overclocker_red", "binary_blockpop", "binary_wildcard", "binary_chromabomb" };
			// The array is sized by the list, and each character's pack sits at its list index.
			tm.talbeniaTextures = new TalbeniaStatesContainer[art.Length];
			for (int i = 0; i < art.Length; i++) tm.talbeniaTextures[i] = Art(art[i]);
			// Hud reads this handler later to wire the podiums.
			logic.talbeniaHandler = M<TalbeniaHandler>(logicRoot);
			M<TalbeniaResearchManager>(logicRoot);
			M<Economy>(logicRoot);
			M<UpgradesManager>(logicRoot);
			M<AchievementManager>(logicRoot);
			M<TutorialManager>(logicRoot);
			M<GameEventManager>(logicRoot);
			M<CDNManager>(logicRoot);
			M<InAppHandler>(logicRoot);
			M<IntroPopup>(logicRoot);
			M<AdvertisementManager>(logicRoot);
			M<NotificationManager>(logicRoot);
			M<CoreManager>(logicRoot);
			M<OutOfNetrinosHandler>(logicRoot);
			M<NyaBonusModeHandler>(logicRoot);
			// The blocker prefab is a template holding a texture and a collider.
			M<ActionBlocker>(logicRoot).blockerPrefab = Template("Blocker", typeof(UITexture), typeof(BoxCollider));
			ChatClient();
			BuildAudio(B.N(logicRoot, "AudioSystem"));
		}

		// The block mesh has one material per face.
		static void SixMaterials(GameObject go)
		{
			Material[] m = new Material[6];
			// Six separate material instances of the same shader, assigned as the renderer's
			// shared materials.
			for (int i = 0; i < 6; i++) m[i] = new Material(Shader.Find("Custom/GemmedCube"));
			go.GetComponent<Renderer>().sharedMaterials = m;
		}

		// The chat client (Network) joins only when MESSAGE_SERVER (host:port) names the chat server (the server
		// stand-in); it is pointed there through its settings and never connects to the address in its code.
		static void ChatClient()
		{
			string ms = Environment.GetEnvironmentVariable("MESSAGE_SERVER");
			if (string.IsNullOrEmpty(ms)) return;
			// LastIndexOf takes the final colon as the port separator: "localhost:9000" gives host
			// "localhost" and port 9000. A missing colon, or one in the first character, is
			// rejected.
			int colon = ms.LastIndexOf(':');
			int port;
			if (colon <= 0 || !int.TryParse(ms.Substring(colon + 1), out port))
			{
				System.Console.WriteLine("[host] MESSAGE_SERVER must be host:port; the chat client is left out");
				return;
			}
			// The static settings are written before the component exists, so it is created with
			// them already in place.
			Network.serverHost = ms.Substring(0, colon);
			Network.serverPort = port;
			// The component sits under the inactive Logic root, so it starts only when that root
			// is activated.
			B.N(logicRoot, "Network").AddComponent<Network>();
		}

		static TalbeniaStatesContainer Art(string name)
		{
			TalbeniaStatesContainer c = new TalbeniaStatesContainer();
			c.name = name;
			c.idle = State(1); c.charged = State(1); c.deployed = State(1); c.locked = State(1);
			// Every pack gets one frame for the first four states. The zapped state gets two
			// frames, except for packs whose name contains "binary": "nya" has 2 and
			// "binary_wildcard" has 1.
			c.zapped = State(name.Contains("binary") ? 1 : 2);
			return c;
		}

		static TalbeniaRendererState State(int frames)
		{
			TalbeniaRendererState s = new TalbeniaRendererState();
			s.effect = new StateEffect();
			s.effect.effectName = string.Empty;
			// The frame slots are left null.
			s.spritesFrames = new Texture2D[frames];
			return s;
		}

		// A placeholder clip; sounds get a one-second length, as real clips have one (so a playing sound is not
		// restarted every frame).
		static AudioClip Clip(string key)
		{
			AudioClip clip = Fill.Art(typeof(AudioClip), key) as AudioClip;
			System.Reflection.PropertyInfo len = typeof(AudioClip).GetProperty("length");
			// The length is written through its non-public setter only when a clip was loaded, its
			// length is 0 and the setter exists. Music keys get 120 s.
			if (clip != null && clip.length == 0 && len != null && len.GetSetMethod(true) != null)
				len.GetSetMethod(true).Invoke(clip, new object[] { key.StartsWith("music_") ? 120f : 1f });
			return clip;
		}

		// One player per clip key, as AudioSystem registers its children by clip name; a loop sound loops until stopped.
		static T Player<T>(GameObject parent, string key) where T : AudioPlayer
		{
			GameObject go = B.N(parent, key);
			// The AudioSource is added before the player component, so the source is on the object
			// when the player is attached.
			AudioSource src = go.AddComponent<AudioSource>();
			src.playOnAwake = false;
			// "ccb_ingame_RotateCube_Loop" and the "..._MeterFilledLoop" keys loop; all other keys
			// do not.
			src.loop = key.EndsWith("Loop");
			src.clip = Clip(key);
			return go.AddComponent<T>();
		}

		static void BuildAudio(GameObject sys)
		{
			List<string> keys = new List<string>(Clips);
			foreach (string v in CharVoices)
				foreach (string c in CharClips)
					keys.Add("ccb_char_" + v + "_" + c);
			// The 41 listed keys plus the 30 character keys give 71 plain players.
			foreach (string key in keys) Player<AudioPlayer>(sys, key);
			// the players the code drives with a pitch (ccb_ui_StarFillingUp, the meters' MeterUp)
			List<string> pitched = new List<string> { "ccb_ui_StarFillingUp" };
			// The empty voice gives "ccb_char__MeterUp".
			foreach (string v in CharVoices) pitched.Add("ccb_char_" + v + "_MeterUp");
			foreach (string key in pitched)
				B.Set(Player<AudioPlayerFactorPitch>(sys, key), "retriggerTimeThreshold", 0.5f);
			// the music: one player per MusicState (Ingame, Map, EPower, GPower, Won)
			AudioPlayerMusic apm = Player<AudioPlayerMusic>(sys, "ccb_main_theme_map");
			string[] tracks = { "Ingame", "Map", "EPower", "GPower", "Won" };
			MusicPlayer[] players = new MusicPlayer[tracks.Length];
			for (int i = 0; i < tracks.Length; i++)
			{
				// Each track is a looping child of the music player's object, with a 120 s clip.
				GameObject t = B.N(apm.gameObject, "music_" + tracks[i]);
				AudioSource s = t.AddComponent<AudioSource>();
				s.playOnAwake = false;
				s.loop = true;
				s.clip = Clip("music_" + tracks[i]);
				players[i] = t.AddComponent<MusicPlayer>();
				B.Set(players[i], "audioSource", s);
				B.Set(players[i], "volume", 1f);
			}
			// The array order follows tracks: index 0 is Ingame, 4 is Won.
			B.Set(apm, "musicPlayers", players);
			// the audio test buttons (play, stop, reset) and key (1) of a test scene, on one player (J20)
			GameObject loop = sys.transform.Find("ccb_ingame_RotateCube_Loop").gameObject;
			AudioTestButton atb = loop.AddComponent<AudioTestButton>();
			B.Set(atb, "stopButton", true);
			B.Set(atb, "resetButton", true);
			AudioPlayerTestKey atk = loop.AddComponent<AudioPlayerTestKey>();
			B.Set(atk, "keyCode", KeyCode.Alpha1);
			B.Set(atk, "audioPlayer", loop.GetComponent<AudioPlayer>());
			// AudioSystem is added last, after all its player children exist, and is registered
			// for Fill.
			Fill.Register(sys.AddComponent<AudioSystem>());
		}

		// ------------------------------------------------------------ NGUI root
		// A SceneBank entry: a child of the UI root, inactive until NGUIManager.Start switches them all on and off.
		static GameObject Screen(string name, params Type[] comps)
		{
			// Each screen starts switched off under the UI root.
			GameObject go = B.N(nguiRoot, name, comps);
			go.SetActive(false);
			return go;
		}

		static UIButton Button(GameObject parent, string name, string labelKey = null)
		{
			// Reuses an existing object at that path. Only missing texture, collider and button
			// components are added.
			GameObject go = B.P(parent, name, typeof(UITexture), typeof(BoxCollider), typeof(UIButton));
			if (labelKey != null) B.LocLabel(go, "Label", labelKey);
			return go.GetComponent<UIButton>();
		}

		static UIButton Button(GameObject parent, string name, Component target, string method, string labelKey = null)
		{
			UIButton b = Button(parent, name, labelKey);
			// The click calls the named method on the target when the button fires.
			b.onClick.Add(new EventDelegate(target as MonoBehaviour, method));
			return b;
		}

		static void BuildNGUI()
		{
			nguiRoot = B.Root("NGUI", typeof(UIRoot));
			// The UI root's active height is set to the screen's height in pixels.
			nguiRoot.GetComponent<UIRoot>().activeHeight = UnityEngine.Screen.height;
			nguiRoot.AddComponent<DisplaySize>();
			NGUIManager ngui = nguiRoot.AddComponent<NGUIManager>();
			Fill.Register(ngui);
			// This throws unless BuildLogic has already registered Logic.
			Logic logic = (Logic)Fill.Known[typeof(Logic)];

			// helpers kept out of the SceneBank
			logic.hudCam = UiSpace(nguiRoot, new Vector3(1000, 0, 0), "HUD_Camera");
			ScoreFlash sf = B.N(nguiRoot, "ScoreFlash").AddComponent<ScoreFlash>();
			// The font comes from Fill.Art and may be null when no resource of that name exists.
			sf.font = Fill.Art(typeof(Font), "Amadeus50") as Font;
			ParticleEffectManager pem = B.N(nguiRoot, "ParticleSystemManager").AddComponent<ParticleEffectManager>();
			// effect prefabs the game plays as particle systems (crypto glass and dock bursts, the ice break)
			pem.cryptoGlassPanelEffect = B.N(pem.gameObject, "cryptoGlassPanelEffect", typeof(ParticleSystem));
			pem.cryptoHUDEffect = B.N(pem.gameObject, "cryptoHUDEffect", typeof(ParticleSystem), typeof(MeshRenderer));
			pem.iceBreakEffect = B.N(pem.gameObject, "iceBreakEffect", typeof(ParticleSystem));
			Tutorials(B.N(nguiRoot, "Tutorial Animations"));

			// Hud must run before Popups: Popups puts the crypto overlay under hud and reads the
			// CryptoModeDock that Hud registers.
			MapScreen(ngui);
			Hud(logic);
			CurrencyPane();
			Popups();
			OtherScreens(ngui);
		}

		static void Tutorials(GameObject root)
		{
			TutorialAnimationManager t = root.AddComponent<TutorialAnimationManager>();
			// Each tutorial element gets an anchor, and the animated ones an Animation, so the
			// manager's fields point at components on the same object.
			GameObject arch = B.N(root, "Architect", typeof(UIAnchor), typeof(Animation));
			t.architectAnchor = arch.GetComponent<UIAnchor>();
			t.architect = arch.GetComponent<Animation>();
			t.speechlabel = B.Label(arch, "Speech", "");
			GameObject big = B.N(root, "BigHint", typeof(UIAnchor), typeof(Animation));
			t.bigHintAnchor = big.GetComponent<UIAnchor>();
			t.bigHint = big.GetComponent<Animation>();
			// B.P<T> creates the child if needed and returns its component.
			t.bigHintDarkBackground = B.P<UITexture>(big, "Dark");
			t.bigHintSign = B.P<UITexture>(big, "Sign");
			t.bigHintImage = B.P<UITexture>(big, "Image");
			t.bigHintlabel = B.Label(big, "Text", "");
			GameObject hint = B.N(root, "Hint", typeof(UIAnchor));
			t.hintAnchor = hint.GetComponent<UIAnchor>();
			t.hintImage = B.P<UITexture>(hint, "Image");
			t.hintButton = Button(hint, "HintButton");
			GameObject hand = B.N(root, "Hand", typeof(UIAnchor), typeof(Animation));
			t.handAnchor = hand.GetComponent<UIAnchor>();
			t.hand = hand.GetComponent<Animation>();
			t.swipe = B.N(root, "Swipe", typeof(UITexture), typeof(Animation)).GetComponent<Animation>();
		}

		static void MapScreen(NGUIManager ngui)
		{
			GameObject map = Screen("Screen - Map");
			// Registered so that fields of type NGUImap elsewhere point at this map screen.
			NGUImap nm = map.AddComponent<NGUImap>();
			Fill.Register(nm);
			nm.playerPin = B.N(map, "PlayerPin", typeof(UITexture));
			B.N(nm.playerPin, "Face", typeof(UITexture), typeof(FBPlayerFace));
			nm.livesLabel = B.Label(map, "Lives", "");
			// B.Label builds the path, so "Lives/Timer" becomes a child of the Lives label's
			// object.
			nm.livesTimerLabel = B.Label(map, "Lives/Timer", "");
			GameObject panel = B.N(map, "MapUIPanel");
			ngui.MapUIPanel = panel;
			GameObject grid = B.N(panel, "UIGrid", typeof(UIGrid));
			Button(grid, "1 core", ngui, "loadCoreMenu", "TOOLBAR_BUTTON_CORE");
			// Made without a label key, so B.Label adds a plain "Label" child with fixed text.
			B.Label(Button(grid, "2 shop", ngui, "screenShop").gameObject, "Label", "Shop");
			UIButton inbox = Button(grid, "3 inbox", ngui, "screenInbox");
			B.Label(inbox.gameObject, "Label", "Inbox");
			GameObject badge = B.N(inbox.gameObject, "Badge", typeof(UITexture));
			B.N(badge, "Count", typeof(UILabel));
			// The Count label child is created before the badge component is added.
			badge.AddComponent<InboxBadge>();
			B.Label(Button(grid, "4 settings", ngui, "screenSettings").gameObject, "Label", "Settings");
			Button(grid, "6 connect", ngui, "screenSocialbuttonParameterless", "TOOLBAR_BUTTON_FB");
		}

		static void Hud(Logic logic)
		{
			// The Animation here is the one HudIntroClip checks for the intro clip.
			hud = Screen("Game HUD", typeof(Animation));
			foreach (string n in new[] { "TopLeftPanel", "TopRightPanel", "LeftpanelBG", "RightpanelBG", "TwistBackgroundTexture" })
				B.N(hud, n, typeof(UITexture));
			// the timer sits on the HUD itself (HudCommander reads it with GetComponent), before the commander,
			// whose Awake uses GameTimer.mainTimer
			GameTimer gt = hud.AddComponent<GameTimer>();
			Fill.Register(gt);
			HudCommander hc = hud.AddComponent<HudCommander>();
			// HudIntroClip reads this object's Animation and HudCommander. When the clip plays, it
			// turns on score's parent, ScorePanel, and secondGoalField, both assigned below.
			hud.AddComponent<HudIntroClip>();
			GameObject scorePanel = B.P(hud, "TopLeftPanel/ScorePanel");
			hc.score = B.Label(scorePanel, "Score", "0");
			hc.scoreStringLabel = B.Label(scorePanel, "ScoreString", "");
			hc.scoreUiTex = B.P<UITexture>(scorePanel, "ScoreIcon");
			hc.coins = B.Label(hud, "TopRightPanel/Coins", "0");
			hc.chipCoinUiTex = B.P<UITexture>(hud, "TopRightPanel/ChipCoinIcon");
			GameObject friend = B.N(hud, "FriendScoreContainer", typeof(Animation));
			hc.friendScoreContainer = friend;
			B.Label(friend, "FriendScore/FriendScoreLabel", "");
			B.Label(friend, "FriendScore/Friend", "");
			B.N(friend, "FriendImage", typeof(UITexture), typeof(FBPlayerFace));
			GameObject goal = B.N(hud, "SecondGoal");
			hc.secondGoalField = goal;
			B.P<UITexture>(goal, "GoalImage");
			hc.secondGoalMeter = B.Label(goal, "Meter", "");
			hc.stars = new UITexture[3];
			hc.star_sockets = new UITexture[3];
			for (int i = 0; i < 3; i++)
			{
				hc.star_sockets[i] = B.P<UITexture>(hud, "Stars/Socket" + i);
				hc.stars[i] = B.P<UITexture>(hud, "Stars/Star" + i);
				// Filled stars can show partial fill, and the screen report lists them as bars.
				hc.stars[i].type = UIBasicSprite.Type.Filled;
			}
			UIButton pause = Button(hud, "PauseButton", hc, "pauseMenu");
			hc.pauseUiTex = pause.GetComponent<UITexture>();
			GameObject clock = B.N(hud, "ClockPanel", typeof(UIPanel));
			hc.timeGraphicsContainer = B.N(clock, "Time");
			hc.turnsGraphicsContainer = B.N(clock, "Turns");
			hc.timeStringLabel = B.Label(hc.timeGraphicsContainer, "TimeString", "");
			hc.turnsStringLabel = B.Label(hc.turnsGraphicsContainer, "TurnsString", "");
			// The clock sprite sits under the Time container.
			gt.slicedClock = B.P<UISprite>(hc.timeGraphicsContainer, "Clock");
			// one label for the seconds or the moves (GameTimer writes either; SetClockCounter shows it apart from both)
			gt.timerLabel = B.Label(clock, "Timer", "");
			hc.cryptoHUDGameObject = B.N(hud, "CryptoHUD");
			hc.cryptoHUDBackgroundGameObject = B.N(hud, "CryptoHUDBackground", typeof(UITexture));
			// Registered so that Popups can find this dock and give it the overlay.
			CryptoModeDock dock = hc.cryptoHUDGameObject.AddComponent<CryptoModeDock>();
			Fill.Register(dock);
			dock.blockMapPrefab = Template("CryptoBlock", typeof(UITexture), typeof(CryptoblockRenderer));
			// The glow is a child of the crypto block template.
			B.N(dock.blockMapPrefab, "CryptoGlow", typeof(UITexture));

			GameObject hint = B.N(hud, "LevelGoalHint", typeof(UIAnchor));
			LevelGoalHint lgh = hint.AddComponent<LevelGoalHint>();
			lgh.hint = B.Label(hint, "Hint", "");
			B.N(hud, "LevelProgressBar", typeof(UITexture)).AddComponent<LevelProgressBar>();
			B.N(hud, "BinaryAnimator").AddComponent<BinaryAnimator>();
			KaiBonusModeHandler kai = B.N(hud, "KaiBonusMode").AddComponent<KaiBonusModeHandler>();
			kai.iceCube = B.N(hud, "IceCube", typeof(UITexture));
			GameObject fsp = B.N(hud, "FriendScorePanel", typeof(UIGrid));
			fsp.AddComponent<FriendScorePanel>().friendEntryPrefab = Template("FriendEntry", typeof(UILabel));
			// The friend score panel is built complete but starts hidden.
			fsp.SetActive(false);

			// character podiums (TalbeniaHandler)
			TalbeniaHandler th = logic.talbeniaHandler;
			th.cam = logic.hudCam;
			th.statistics = (Statistics)Fill.Known[typeof(Statistics)];
			th.uiRoot = nguiRoot.GetComponent<UIRoot>();
			// Four podium slots; each array below is filled at the same index as its slot.
			th.hireSlots = new GameObject[4];
			th.chargeReadyNotifiers = new ChargeReadyNotifier[4];
			th.sparkleParticleSystems = new ParticleSystem[4];
			th.slotParticles = new ParticleSystem[4];
			// the podiums stand beside the HUD (team selection hires into them while the HUD is off), below the cube
			GameObject podiums = B.N(nguiRoot, "Podiums");
			for (int i = 0; i < 4; i++)
			{
				// The 160×160 collider lets a slot be clicked.
				GameObject slot = B.N(podiums, "Slot " + i, typeof(UIPanel), typeof(BoxCollider));
				slot.GetComponent<BoxCollider>().size = new Vector3(160, 160, 10);
				// Slots sit at x = -270, -90, 90 and 270 on a 180 step, so their 160-wide
				// colliders leave 20-unit gaps.
				slot.transform.localPosition = new Vector3(-270 + 180 * i, -470, 0);
				B.N(slot, "Portrait", typeof(UITexture), typeof(PortraitRenderer));
				B.N(slot, "PowerCircle", typeof(UITexture), typeof(AbilityPulsating)).GetComponent<UITexture>().type = UIBasicSprite.Type.Filled;
				th.hireSlots[i] = slot;
				ChargeReadyNotifier n = B.N(slot, "ChargeReady", typeof(UITexture)).AddComponent<ChargeReadyNotifier>();
				// The notifier is pointed at the texture on its own object.
				n.uit = n.GetComponent<UITexture>();
				th.chargeReadyNotifiers[i] = n;
				th.sparkleParticleSystems[i] = B.N(slot, "Sparkles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				th.slotParticles[i] = B.N(slot, "SlotParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				Portal(slot);
			}
		}

		// The portal a character comes through (TalbeniaHandler finds it under the podium).
		static void Portal(GameObject parent)
		{
			GameObject p = B.N(parent, "Portal");
			B.N(p, "DarkCircle");
			B.N(p, "Revolve", typeof(Revolve));
			// Fill.Skip leaves Portal.slashLoopObject null, so only the three mesh parts are set
			// here.
			Portal portal = p.AddComponent<Portal>();
			portal.smoke = B.N(p, "smoke", typeof(MeshRenderer));
			portal.stand = B.N(p, "stand", typeof(MeshRenderer));
			portal.electricity = B.N(p, "electricity", typeof(MeshRenderer));
		}

		static void CurrencyPane()
		{
			GameObject pane = Screen("CurrencyPane");
			CurrencyPaneView cpv = pane.AddComponent<CurrencyPaneView>();
			GameObject coins = B.N(pane, "Chipcoins", typeof(BoxCollider), typeof(UIButton));
			cpv.chipcoinsLabel = B.Label(coins, "Label", "0");
			B.N(coins, "Icon", typeof(UITexture)).AddComponent<CoinReward>();
			GameObject netr = B.N(pane, "Neutrinos", typeof(BoxCollider), typeof(UIButton));
			cpv.netroliumLabel = B.Label(netr, "Label", "0");
			B.N(netr, "Icon", typeof(UITexture)).AddComponent<NetroliumReward>();
			// The names passed here are the same names given to the two pane objects.
			coins.GetComponent<UIButton>().simpleClick = () => cpv.CurrencyPaneClickHandler("Chipcoins");
			netr.GetComponent<UIButton>().simpleClick = () => cpv.CurrencyPaneClickHandler("Neutrinos");
		}

		static GameObject Popup(string name, bool big)
		{
			GameObject p = Screen(name);
			// Only the big popup gets a BodyFB label.
			if (big) { B.N(p, "BodyFB", typeof(UILabel)); }
			B.N(p, "Body", typeof(UILabel));
			B.N(p, "Resource Body", typeof(UILabel));
			B.N(p, "Icon", typeof(UITexture));
			B.N(p, "Header", typeof(UILabel));
			B.N(p, "BG - Box", typeof(UITexture));
			B.N(p, "CurrencyIcon", typeof(UITexture));
			B.N(p, "UpgradeTimerLabel", typeof(UILabel));
			B.N(p, "selected_effect", typeof(UITexture));
			// its OK closes its own popup, before the game's callback (which may open another)
			UIButton ok = Button(p, "OK Button", (NGUIManager)Fill.Known[typeof(NGUIManager)], big ? "closePopupBig" : "closePopup");
			B.N(ok.gameObject, "UILabel", typeof(UILabel));
			B.N(ok.gameObject, "OK Button Texture", typeof(UITexture));
			B.N(ok.gameObject, "ButtonCurrencyIcon", typeof(UITexture));
			// The cancel button gets no click handler here.
			Button(p, "Cancel Button");
			return p;
		}

		static void Popups()
		{
			// "Popup" and "PopupBig" are names Program tracks, so their opening and closing are
			// printed as screen lines.
			Popup("Popup", false);
			Popup("PopupBig", true);
			GameObject loading = Screen("Loading screen");
			B.Label(loading, "Label", "");
			GameObject bubble = Screen("SpeechBubble", typeof(TweenAlpha), typeof(TweenScale));
			// B.P creates the Yeller and "BG - Box" levels on the way to Body.
			B.P(bubble, "Yeller/BG - Box/Body", typeof(UILabel));
			UIButton ok = Button(bubble, "Button");
			B.N(ok.gameObject, "UILabel", typeof(UILabel));
			GameObject igt = B.N(bubble, "InGameTutorial", typeof(UITexture), typeof(UITextureAnimator));
			B.P(igt, "SideYeller/BG - Box/Body", typeof(UILabel));
			InGameTutorial t = igt.AddComponent<InGameTutorial>();
			t.OKButton = ok; // the bubble's one OK: it closes the bubble and stops the panel's loop
			GameObject mini = Screen("MiniMessage", typeof(UIAnchor));
			mini.AddComponent<MiniMessage>().label = B.Label(mini, "Label", "");
			Screen("Crypto Glass Layer");
			// The overlay lives under the HUD, so it is shown and hidden with the HUD.
			CryptoCubeOverlay cco = B.N(hud, "CryptoOverlay").AddComponent<CryptoCubeOverlay>();
			Fill.Register(cco);
			((CryptoModeDock)Fill.Known[typeof(CryptoModeDock)]).overlay = cco;
			cco.glassPanelPrefab = Template("GlassPanel", typeof(UITexture));
			cco.glassGridPrefab = Template("GlassGrid", typeof(UITexture));
		}
	}
}
