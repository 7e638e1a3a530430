// Host: the NGUI screens ("Screen - X" children of the UI root) and the children their views look up.
using System;
using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		// A friend score row (PickWeapons, ScoreDisplay, SuccessLevelScreenView clone it).
		static GameObject FriendRow()
		{
			// Each caller gets its own row from a separate call, so the level success, level fail
			// and power-weapon screens never share one clone source; it is built under the
			// inactive template holder, which is kept across scenes.
			GameObject row = Template("FriendScoreRow");
			B.N(row, "FriendName", typeof(UILabel));
			B.N(row, "Scoreline", typeof(UILabel));
			// The position label is reached by the two-part path "star_img/position", not as a
			// direct child of the row.
			B.P(row, "star_img/position", typeof(UILabel));
			// The face keeps both a UITexture and an FBPlayerFace on the same object.
			B.N(row, "Face", typeof(UITexture), typeof(FBPlayerFace));
			return row;
		}

		// A grid inside a scroll view (code reads grid.transform.parent's UIScrollView).
		static GameObject ScrollGrid(GameObject parent, string name)
		{
			// Only the inner "Grid" object is returned, so callers that also need the UIScrollView
			// step up one parent from it.
			GameObject sv = B.N(parent, name, typeof(UIPanel), typeof(UIScrollView));
			return B.N(sv, "Grid", typeof(UIGrid));
		}

		/// <summary>
		/// Builds a labelled score box with a checkbox; passing goal as true adds the
		/// "secondgoal_img" texture, which only the "SecondGoal" boxes of the two level-end screens
		/// ask for.
		/// </summary>
		static GameObject ScoreBox(GameObject parent, string name, bool goal)
		{
			GameObject box = B.N(parent, name);
			B.N(box, "Scoreline", typeof(UILabel));
			B.N(box, "checkbox", typeof(UITexture));
			if (goal) B.N(box, "secondgoal_img", typeof(UITexture));
			return box;
		}

		/// <summary>
		/// Builds the remaining screens one after another and wires their buttons to the views or
		/// to ngui. The order matters in one place: the language screen at the end reuses the
		/// settings controller svc, so settings must come first.
		/// </summary>
		static void OtherScreens(NGUIManager ngui)
		{
			GameObject atl = Screen("Screen - AboutToLoose");
			AboutToLooseView atlv = atl.AddComponent<AboutToLooseView>();
			// Label reads the "Label" under each button, so the view's label fields point into the
			// buttons built here.
			atlv.backToGameButtonLabel = Label(Button(atl, "BuyMoreTime", atlv, "BuyMoreTime"));
			atlv.quitButtonLabel = Label(Button(atl, "Quit", atlv, "QuitButtonCallback"));
			GameObject info = Screen("Screen - Character Info");
			CharacterInfoScreen cinfo = info.AddComponent<CharacterInfoScreen>();
			// The portrait object carries a PortraitRenderer as well, but the field keeps only its
			// UITexture.
			cinfo.portrait = B.N(info, "portrait", typeof(UITexture), typeof(PortraitRenderer)).GetComponent<UITexture>();
			Button(info, "Close", ngui, "closeScreen");

			GameObject core = Screen("Screen - Core");
			CoreView cv = core.AddComponent<CoreView>();
			cv.gridView = ScrollGrid(core, "Scroll");
			cv.scroll = cv.gridView.transform.parent.GetComponent<UIScrollView>();
			// The core button template gets its two portrait children before CoreItem is added, so
			// the item component joins a finished object.
			cv.shopButton = Template("CoreButton", typeof(UITexture), typeof(BoxCollider), typeof(UIButton));
			B.N(cv.shopButton, "CharacterPortrait", typeof(UITexture));
			B.N(cv.shopButton, "Portrait", typeof(UITexture), typeof(PortraitRenderer));
			cv.shopButton.AddComponent<CoreItem>();
			cv.tabNode = Template("CoreTab", typeof(UITexture), typeof(BoxCollider), typeof(UIButton));
			cv.tabPanel = B.N(core, "Tabs", typeof(UIGrid)).GetComponent<UIGrid>();
			Button(core, "Close", ngui, "closeScreen");

			GameObject ups = Screen("Screen - Core Upgrades");
			// Four upgrade rows, each with three dots; for "charge" that gives "Upgrade charge"
			// with Dot 1..3 carrying upgradeType "charge" and stepLevel 1, 2 and 3.
			foreach (string t in new[] { "bonuspoints", "charge", "powerduration", "deploybonus" })
			{
				GameObject u = B.N(ups, "Upgrade " + t);
				CoreUpgrades first = null;
				for (int step = 1; step <= 3; step++)
				{
					CoreUpgrades cu = B.N(u, "Dot " + step, typeof(UITexture)).AddComponent<CoreUpgrades>();
					cu.upgradeType = t;
					cu.stepLevel = step;
					// first ends up as the Dot 1 component, because only the first pass finds it
					// null.
					if (first == null) first = cu;
				}
				UIButton b = Button(u, "Button");
				// The row's button calls researchUpgrade on the Dot 1 component only, and
				// CoreUpgradeButton below targets the same dot.
				b.onClick.Add(new EventDelegate(first, "researchUpgrade"));
				B.N(b.gameObject, "Label", typeof(UILabel));
				B.N(b.gameObject, "PriceImg", typeof(UITexture));
				B.N(b.gameObject, "PriceLabel", typeof(UILabel));
				b.gameObject.AddComponent<CoreUpgradeButton>().upgradeTarget = first;
				GameObject cd = B.N(u, "Countdown", typeof(UITexture));
				B.N(cd, "Label", typeof(UILabel));
				cd.AddComponent<CoreCountdownButton>();
			}
			Button(ups, "Close", ngui, "CloseCoreUpgrades");

			GameObject insp = Screen("Screen - Core Inspection");
			CharInspectorScreen cis = insp.AddComponent<CharInspectorScreen>();
			cis.upgradeLevelLabel = B.Label(insp, "Level/Value", "");
			cis.buttonLabel = Label(Button(insp, "Upgrade", cis, "upgradeCharacters"));
			Button(insp, "Close", ngui, "closeScreen");

			GameObject gate = Screen("Screen - Friendgate");
			RequestHelpScreen rhs = gate.AddComponent<RequestHelpScreen>();
			Button(gate, "Request", ngui, "requestUnlockLevel", "BUTTON_REQUEST_HELP");
			Button(gate, "BuyAll", rhs, "PurchaseAllFriendSlots");
			Button(gate, "Close", ngui, "closeScreen");

			GameObject inbox = Screen("Screen - Inbox");
			MailManager mm = inbox.AddComponent<MailManager>();
			GameObject ig = ScrollGrid(inbox, "Scroll");
			mm.innerGrid = ig.transform;
			mm.scrollview = ig.transform.parent.GetComponent<UIScrollView>();
			mm.speechBubble = Template("InboxEntry", typeof(UIButton), typeof(BoxCollider));
			B.N(mm.speechBubble, "Text", typeof(UILabel));
			B.N(mm.speechBubble, "Face", typeof(UITexture), typeof(FBPlayerFace));
			B.N(mm.speechBubble, "checkmark", typeof(UITexture));
			mm.connectButton = Button(inbox, "Connect", mm, "fbConnect").gameObject;
			Button(inbox, "CheckAll", mm, "checkAll");
			Button(inbox, "Accept", mm, "processCheckedMarks");
			Button(inbox, "SendLives", ngui, "shareLivesWithFriends");
			Button(inbox, "AskLives", mm, "requestHelpFromFriends", "BUTTON_ASKFRIENDS");
			Button(inbox, "Close", ngui, "closeScreen");

			// This screen root carries a UITexture of its own.
			GameObject like = Screen("Screen - LikeRateUs", typeof(UITexture));
			LikeAndRateUsScreen lrs = like.AddComponent<LikeAndRateUsScreen>();
			Button(like, "Like", lrs, "LikeButtonHandler");
			Button(like, "Rate", lrs, "RateButtonHandler");
			Button(like, "Cancel", lrs, "CancelButton");

			GameObject mass = Screen("Screen - Mass Invite");
			MassInviteScreen mis = mass.AddComponent<MassInviteScreen>();
			mis.tab1 = B.N(mass, "Tab1");
			// Both tabs name their scroll view "Scroll", but each sits under its own tab object;
			// the field keeps the UIGrid of the returned grid.
			mis.tab1Grid = ScrollGrid(mis.tab1, "Scroll").GetComponent<UIGrid>();
			mis.tab2 = B.N(mass, "Tab2");
			mis.tab2Grid = ScrollGrid(mis.tab2, "Scroll").GetComponent<UIGrid>();
			mis.searchField = B.N(mass, "Search", typeof(UILabel), typeof(UIInput), typeof(BoxCollider)).GetComponent<UIInput>();
			GameObject fr = Template("FriendInvite", typeof(UIPanel), typeof(UIButton), typeof(BoxCollider));
			B.N(fr, "Name", typeof(UILabel));
			B.N(fr, "Face", typeof(UITexture), typeof(FBPlayerFace));
			// The check mark sits two levels down, at "check/check_mark".
			B.P(fr, "check/check_mark", typeof(UITexture));
			mis.friendPrefab = fr;
			mis.button1UILabel = Label(Button(mass, "ToggleAll", mis, "ToggleAll"));
			mis.button2UILabel = Label(Button(mass, "Send", mis, "SendRequests"));
			Button(mass, "ToggleTabs", mis, "ToggleTabs");
			Button(mass, "SearchButton", mis, "searchForFriends");
			Button(mass, "Close", mis, "CloseMassInviteScreen");

			GameObject mb = Screen("Screen - MysteryBoxes");
			for (int i = 1; i <= 3; i++)
			{
				// The first pass builds all three boxes with their idle and explode clips, 2 and
				// 1.6 seconds long, before the screen component is added.
				GameObject r = B.N(mb, "MB" + i + " root");
				Animation anim = B.N(r, "MysteryBox_" + i, typeof(UITexture), typeof(BoxCollider), typeof(UIButton), typeof(Animation)).GetComponent<Animation>();
				Clip(anim, "mysterybox_idle", 2f);
				Clip(anim, "mysterybox_explode", 1.6f);
				B.N(r, "selected_effect", typeof(UITexture));
				B.N(mb, "UIPriceLabel_" + i, typeof(UILabel));
				B.N(mb, "container_" + i, typeof(UITexture));
			}
			// The view is added only after all three boxes exist.
			MysteryBoxesScreen mbs = mb.AddComponent<MysteryBoxesScreen>();
			for (int i = 1; i <= 3; i++)
			{
				// The second pass finds each box again by the path the first pass named, e.g. "MB2
				// root/MysteryBox_2" for i = 2, so the names in both loops must stay in step.
				GameObject box = mb.transform.Find("MB" + i + " root/MysteryBox_" + i).gameObject;
				// box is declared inside the loop body, so each closure captures its own box
				// rather than the last one.
				box.GetComponent<UIButton>().simpleClick = () => mbs.MysteryBoxSelected(box);
			}
			mbs.exitButton = Button(mb, "Exit", mbs, "CloseMysteryBoxScreen").gameObject;

			GameObject set = Screen("Screen - Settings");
			SettingsViewController svc = set.AddComponent<SettingsViewController>();
			// Each check mark sits under a "Box" whose path, such as "Music/Box", is the same one
			// given to the toggle button further down.
			svc.musicCheckMark = B.P(set, "Music/Box/Check", typeof(UITexture));
			svc.soundCheckMark = B.P(set, "Sound/Box/Check", typeof(UITexture));
			svc.everyplayCheckMark = B.P(set, "Everyplay/Box/Check", typeof(UITexture));
			svc.facecamCheckMark = B.P(set, "Facecam/Box/Check", typeof(UITexture));
			svc.checkerBox = Template("Checker", typeof(UIButton), typeof(BoxCollider));
			B.N(svc.checkerBox, "Label", typeof(UILabel));
			// The languages list keeps the grid object itself, not its scroll view.
			svc.grid = ScrollGrid(set, "Languages");
			svc.languageButton = Template("LanguageButton", typeof(UIButton), typeof(BoxCollider), typeof(LanguageButton));
			B.N(svc.languageButton, "Label", typeof(UILabel));
			Button(set, "Music/Box", svc, "OnMusicCheck");
			Button(set, "Sound/Box", svc, "OnSoundCheck");
			Button(set, "Everyplay/Box", svc, "OnEveryplayCheck");
			Button(set, "Facecam/Box", svc, "OnFacecamCheck");
			Button(set, "Language", svc, "ToggleLanguageButton");
			Button(set, "GameCenter", svc, "LoginToGamecenter");
			svc.buttonLabel = Label(Button(set, "Done", svc, "OnDoneButton"));
			// the video controls (EveryplayUIContainer): record/watch toggle and share
			EveryplayUIContainer evc = B.N(set, "Video").AddComponent<EveryplayUIContainer>();
			// The play button's texture and its child label's LocalizedUILabel are both read back
			// into the container.
			UIButton play = Button(evc.gameObject, "Play", evc, "OnEveryplayPlayClick", "EVERYPLAY_WATCH");
			evc.playIconUI = play.GetComponent<UITexture>();
			evc.labelController = play.transform.Find("Label").GetComponent<LocalizedUILabel>();
			Button(evc.gameObject, "Share", evc, "OnEveryplayOpenClick");

			GameObject shop = Screen("Screen - Shop");
			StoreView sv = shop.AddComponent<StoreView>();
			sv.gridView = ScrollGrid(shop, "Scroll");
			sv.scroll = sv.gridView.transform.parent.GetComponent<UIScrollView>();
			sv.shopButton = Template("ShopButton", typeof(UIButton), typeof(BoxCollider), typeof(ShopItem));
			sv.tabNode = Template("ShopTab", typeof(UITexture), typeof(UIButton), typeof(BoxCollider));
			sv.tabPanel = B.N(shop, "Tabs", typeof(UIGrid)).GetComponent<UIGrid>();
			// Six items per tab, named "Item 0" to "Item 5" under a tab object of the given name.
			sv.chipcoinButtons = ShopItems(shop, "ChipcoinTab", 6);
			sv.netrinoButtons = ShopItems(shop, "NetrinoTab", 6);
			sv.miscButtons = ShopItems(shop, "MiscTab", 6);
			// Each tab object is taken as the parent of its first item, which needs at least one
			// item in the array.
			sv.chipcoinTab = sv.chipcoinButtons[0].transform.parent.gameObject;
			sv.netrinoTab = sv.netrinoButtons[0].transform.parent.gameObject;
			sv.miscTab = sv.miscButtons[0].transform.parent.gameObject;
			sv.chipcoinTabButton = Button(shop, "Tab1", sv, "SetTab1").gameObject;
			sv.netrinoTabButton = Button(shop, "Tab2", sv, "SetTab2").gameObject;
			sv.miscTabButton = Button(shop, "Tab3", sv, "SetTab3").gameObject;
			Button(shop, "Close", ngui, "closeScreen");

			GameObject win = Screen("Screen - Level success", typeof(UIPanel));
			SuccessLevelScreenView slv = win.AddComponent<SuccessLevelScreenView>();
			slv.scoreContainer = ScoreBox(win, "Score", false);
			slv.chipCoinContainer = ScoreBox(win, "ChipCoins", false);
			slv.secondGoalContainer = ScoreBox(win, "SecondGoal", true);
			slv.friendScorePrefab = FriendRow();
			// Stars are looked up as "Stars/Star0" to "Stars/Star2" and set to the Filled sprite
			// type.
			slv.stars = new UITexture[3];
			for (int i = 0; i < 3; i++)
			{
				slv.stars[i] = B.P<UITexture>(win, "Stars/Star" + i);
				slv.stars[i].type = UIBasicSprite.Type.Filled;
			}
			slv.uiGrid = ScrollGrid(win, "Leaderboard");
			// The Everyplay button gets no callback here; its object's UITexture is kept as the
			// icon.
			slv.everyplayIconButton = Button(win, "Everyplay/Button");
			slv.everyplayIconObject = slv.everyplayIconButton.GetComponent<UITexture>();
			slv.nextButtonLabel = Label(Button(win, "Next", slv, "NextButtonHandler"));
			slv.shareButtonlabel = Label(Button(win, "Share", ngui, "OpenEveryplayShare"));
			Button(win, "Watch", ngui, "OpenEveryplay");
			Button(win, "Close", slv, "CancelButtonHandler");

			GameObject fail = Screen("Screen - Level fail");
			ScoreDisplay sd = fail.AddComponent<ScoreDisplay>();
			sd.scoreContainer = ScoreBox(fail, "Score", false);
			sd.chipCoinContainer = ScoreBox(fail, "ChipCoins", false);
			sd.secondGoalContainer = ScoreBox(fail, "SecondGoal", true);
			sd.friendScorePrefab = FriendRow();
			sd.uiGrid = ScrollGrid(fail, "Leaderboard");
			sd.everyplayIconButton = Button(fail, "Everyplay/Button");
			sd.everyplayIconObject = sd.everyplayIconButton.GetComponent<UITexture>();
			sd.retryButtonlabel = Label(Button(fail, "Retry", ngui, "retryLevel"));
			sd.toCoreButtonLabel = Label(Button(fail, "Core", sd, "GoToCore"));
			Button(fail, "Watch", ngui, "OpenEveryplay");
			Button(fail, "Close", sd, "CancelButtonHandler");

			GameObject ool = Screen("Screen - Out of lives");
			OutOfLivesView oolv = ool.AddComponent<OutOfLivesView>();
			// The timer label is taken from the NGUImap found under its type in Fill.Known, so
			// that map must already be registered there when this runs.
			oolv.mapTimerMeter = ((NGUImap)Fill.Known[typeof(NGUImap)]).livesTimerLabel;
			Button(ool, "WatchVideo", oolv, "watchVideoForLife");
			oolv.button2UILabel = Label(Button(ool, "BuyLives", oolv, "PurchaseLives"));
			Button(ool, "BuyLivesIAP", oolv, "PurchaseLivesIAP");
			oolv.button1UILabel = Label(Button(ool, "AskFriends", ngui, "requestLivesFromFriends"));
			Button(ool, "Close", ngui, "closeScreen");

			GameObject pick = Screen("Screen - Pick Powerweapons");
			PickWeapons pw = pick.AddComponent<PickWeapons>();
			pw.friendScorePrefab = FriendRow();
			pw.uiGrid = ScrollGrid(pick, "Leaderboard");
			pw.timerContainer = B.N(pick, "Timer");
			pw.turnsContainer = B.N(pick, "Turns");
			B.N(pw.timerContainer, "TimeLabel", typeof(UILabel));
			B.N(pw.turnsContainer, "TimeLabel", typeof(UILabel));
			// One power-weapon card per class key, each carrying a PowerWeapCharacter with that
			// key and a "BuyMore" button of its own.
			foreach (string k in new[] { "alp", "prim", "clock" })
			{
				GameObject c = B.N(pick, "PowerWeap " + k, typeof(UITexture), typeof(BoxCollider), typeof(UIButton));
				B.N(c, "Label", typeof(UILabel));
				B.N(c, "BuyMore", typeof(UITexture), typeof(BoxCollider), typeof(UIButton));
				c.AddComponent<PowerWeapCharacter>().charKey = k;
			}
			Button(pick, "Play", pw, "GotoCharacterSelect", "BUTTON_PLAY");
			Button(pick, "Home", pw, "ReturnHome");
			Button(pick, "BuyAll", pw, "PurchaseAllFriendSlots");
			Button(pick, "Close", ngui, "closeScreen");

			// The team selection screen is built here, between the power-weapon and pause screens.
			TeamSelection();

			// The pause root also carries alpha and scale tweens.
			GameObject pause = Screen("Screen - Pause", typeof(TweenAlpha), typeof(TweenScale));
			PauseScreenView psv = pause.AddComponent<PauseScreenView>();
			psv.backToGameButtonLabel = Label(Button(pause, "Resume", ngui, "pauseMenuClosed"));
			psv.quitButtonLabel = Label(Button(pause, "Quit", ngui, "pauseMenuMap"));

			GameObject unl = Screen("Screen - Character unlocked");
			UnlockCharacterScreen ucs = unl.AddComponent<UnlockCharacterScreen>();
			ucs.buttonLabel = Label(Button(unl, "Close", ucs, "closeScreen"));
			// the language list: one button per language the game has strings for
			GameObject lang = Screen("Screen - Language");
			// The label key is "LANGUAGE_" plus the upper-cased name, so "german" gives
			// "LANGUAGE_GERMAN".
			foreach (string l in new[] { "american-english", "german" })
			{
				LanguageButton lb = B.N(lang, l, typeof(UITexture), typeof(BoxCollider), typeof(UIButton)).AddComponent<LanguageButton>();
				lb.language = l;
				lb.checkmark = B.N(lb.gameObject, "checkmark", typeof(UITexture));
				B.LocLabel(lb.gameObject, "Label", "LANGUAGE_" + l.ToUpper());
				// Each button's tap goes to its own LanguageButton's OnTap.
				lb.GetComponent<UIButton>().onClick.Add(new EventDelegate(lb, "OnTap"));
			}
			// Close reuses the settings controller's toggle, so it calls the same handler as the
			// settings screen's "Language" button.
			Button(lang, "Close", svc, "ToggleLanguageButton");
		}

		// An animation clip the object's Animation holds (only its name and length matter here).
		static void Clip(Animation anim, string name, float length)
		{
			// Only name and length are set; the clip is registered under that same name so the
			// Animation can be asked for it by name.
			AnimationClip c = new AnimationClip();
			c.name = name;
			c.length = length;
			anim.AddClip(c, name);
		}

		// The label on a button (the view's own label field points at it).
		static UILabel Label(UIButton b)
		{
			// The label is found by the "Label" path under the button's object.
			return B.C<UILabel>(B.P(b.gameObject, "Label"));
		}

		/// <summary>
		/// Returns n shop items, each with a collider, a ShopItem and a UIButton stored in the
		/// item's button field; n of 0 gives an empty array.
		/// </summary>
		static ShopItem[] ShopItems(GameObject shop, string tab, int n)
		{
			GameObject t = B.N(shop, tab);
			ShopItem[] items = new ShopItem[n];
			for (int i = 0; i < n; i++)
			{
				GameObject go = B.N(t, "Item " + i, typeof(BoxCollider));
				items[i] = go.AddComponent<ShopItem>();
				// The UIButton is added after the ShopItem and handed to it, so the item holds its
				// own button.
				items[i].button = go.AddComponent<UIButton>();
			}
			return items;
		}

		/// <summary>
		/// Builds the four hire slots of the slot machine, one per class in the classes array. Only
		/// the first three get a spin button and a supercharge button, and the machine is added
		/// last and handed to the TalbeniaHandler found in Fill.Known.
		/// </summary>
		static void TeamSelection()
		{
			GameObject ts = Screen("Screen - Team Selection");
			// the reels (and their supercharge buttons) reload on enable before the setup marks the result kept
			GameObject sm = B.N(ts, "SlotMachine");
			TeamSelectSetup tss = B.N(ts, "Setup").AddComponent<TeamSelectSetup>();
			tss.timerContainer = B.N(ts, "Timer");
			tss.turnsContainer = B.N(ts, "Turns");
			B.LocLabel(tss.timerContainer, "TimeLabel", "HUD_TIME");
			B.LocLabel(tss.turnsContainer, "TimeLabel", "HUD_MOVES");
			// The start button spins every reel, and its label becomes the setup's spin label.
			UIButton play = Button(ts, "StartButton", tss, "SpinAll");
			tss.spinLabel = B.Label(play.gameObject, "Label", "");
			Button(ts, "Close", tss, "CloseView");
			// The class order sets each slot's reel class: slot 1 is "alp", slot 4 is "bin".
			string[] classes = { "alp", "prim", "clock", "bin" };
			// Three entries, one per slot that has a supercharge button; the "bin" slot has none.
			tss.superchargeButtons = new UIButton[3];
			tss.enabledAfterSpin = new GameObject[4];
			TalbeniaSlotSpin[] reels = new TalbeniaSlotSpin[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject slot = B.N(sm, "HireSlot_" + (i + 1));
				B.N(slot, "Portrait", typeof(UITexture), typeof(PortraitRenderer));
				B.N(slot, "ChargeParticles", typeof(ParticleSystem));
				B.N(slot, "stormspheremedium", typeof(ParticleSystem));
				ScrollGrid(slot, "Reel");
				// The fourth slot ("bin") skips this block, so it has no spin or supercharge
				// button.
				if (i < 3)
				{
					// Slots 1 to 3 call "Spin1" to "Spin3" on the setup.
					UIButton spin = Button(slot, "SpinButton", tss, "Spin" + (i + 1));
					B.N(spin.gameObject, "Label", typeof(UILabel));
					GameObject charge = B.N(slot, "Supercharge", typeof(UITexture), typeof(BoxCollider), typeof(UIButton));
					B.N(charge, "Pricetag", typeof(UILabel));
					B.N(charge, "Priceicon", typeof(UITexture));
					B.N(charge, "Checkmark", typeof(UITexture));
					ChargeCharacter cc = charge.AddComponent<ChargeCharacter>();
					cc.charKey = classes[i];
					// Tapping the supercharge button calls tapToCharge on the ChargeCharacter with
					// the slot's class.
					charge.GetComponent<UIButton>().onClick.Add(new EventDelegate(cc, "tapToCharge"));
					tss.superchargeButtons[i] = charge.GetComponent<UIButton>();
				}
				tss.enabledAfterSpin[i] = B.N(slot, "AfterSpin", typeof(UITexture));
				TalbeniaSlotSpin reel = slot.AddComponent<TalbeniaSlotSpin>();
				reel.talbeniaClass = classes[i];
				// Each reel gets its own "SlotItem" template from a separate call, so four sources
				// are built under the template holder.
				reel.slotItemPrefab = Template("SlotItem", typeof(UITexture));
				reels[i] = reel;
			}
			// The machine is added after all four reels exist, and the last reel ("bin") becomes
			// its binary slot.
			TalbeniaSlotMachine machine = sm.AddComponent<TalbeniaSlotMachine>();
			machine.binarySlot = reels[3];
			machine.binaryGunLabel = B.Label(sm, "BinaryGun", "");
			((TalbeniaHandler)Fill.Known[typeof(TalbeniaHandler)]).slotMachine = machine;
		}
	}
}
