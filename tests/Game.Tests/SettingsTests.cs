/*
 * Tests the settings screen, sound toggles, language choice, achievements, video recording and
 * debug tools in two ways. Some tests play a scripted run of the whole game through HostRun and
 * read its output log, where each command appears as an echo line "> command"; After cuts that log
 * into one slice per command. Other tests build single components on game objects that start
 * inactive, so their fields and saved prefs are in place before Unity wakes them. Those tests put
 * shared static fields back to null in finally blocks so later tests start clean.
 */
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
	/// J12 (settings, language, sound), J14 (achievements), J19 (video recording), J20 (debug tools).
	public class SettingsTests
	{

		// The output from a command's echo (its first run) to the echo of the next command, or of the command named.
		static string After(string output, string command, string until = null)
		{
			// Only the first echo of a command is found, so After(output, "screen") gives the
			// first screen even when the script has several.
			int i = output.IndexOf("> " + command + "\n", StringComparison.Ordinal);
			Assert.True(i >= 0, "no command " + command);
			// The search starts past the echo's own "> ". With no `until`, the slice ends at the
			// next command, so for "> screen\nA\n> wait 1\n" it is "> screen\nA". Naming `until`
			// stretches the slice over the waits between.
			int end = output.IndexOf(until == null ? "\n> " : "\n> " + until + "\n", i + 2, StringComparison.Ordinal);
			// If no later command follows, the slice runs to the end of the output.
			return end < 0 ? output.Substring(i) : output.Substring(i, end - i);
		}

		[Fact]
		public void SettingsShowAndSaveTheSoundTogglesSwitchTheLanguageAndSignIn()
		{
			var run = new HostRun();
			// Music starts on and sound off, so one click on each box should flip both saved
			// values.
			run.Seed("int\tMusicToggle\t1\nint\tSoundToggle\t0\n");
			string output = run.Run("wait 8\ntap TitleCube\nwait 6\nclick 4 settings\nwait 1\n"
				+ "click Sound/Box\nclick Music/Box\nwait 1\nclick Facecam/Box\nclick Done\nwait 2\n"
				+ "click 4 settings\nwait 1\nscreen\ntype popupList German\nwait 1\nscreen\nclick OK Button\nwait 2\n"
				+ "click GameCenter\nwait 1\nclick Done\nwait 2\nscreen");
			// The slice ends at the next click, so the landing sound must be logged as soon as
			// sound is switched on.
			Assert.Contains("[sound] ccb_ingame_BlockLanding", After(output, "click Sound/Box"));
			// `until` takes in the "wait 1" after the music click, because the music may stop
			// during that wait.
			Assert.Contains("[sound] stop music_Map", After(output, "click Music/Box", "click Facecam/Box"));
			string prefs = run.Prefs();
			Assert.Contains("int\tMusicToggle\t0", prefs);
			Assert.Contains("int\tSoundToggle\t1", prefs);
			// the face camera needs recording: both are switched on and saved
			Assert.Contains("Everyplay: face camera permission asked", After(output, "click Facecam/Box"));
			Assert.Contains("int\tEveryplayToggle\t1", prefs);
			Assert.Contains("int\tFacecamToggle\t1", prefs);
			// the list holds the languages of the data, named in the current language
			Assert.Contains("Settings/selectedLanguageLabel: English", After(output, "screen"));
			// This slice runs over the wait and the look that follow the typed choice, up to the
			// popup's OK.
			Assert.Contains("Popup/Header: Change language", After(output, "type popupList German", "click OK Button"));
			// The last look comes after the German choice was confirmed, so the menu labels must
			// show the German text.
			string last = output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
			Assert.Contains("UIGrid/1 core/Label: Kern", last);
			Assert.Contains("UIGrid/6 connect/Label: Verbinden", last);
			Assert.Contains("string\tpref_locale\tgerman", prefs);
			Assert.Contains("Social.ShowAchievementsUI", After(output, "click GameCenter"));
			Assert.Contains("int\tGamecenterAutoAuthenticate\t1", prefs);
		}

		[Fact]
		public void ReachingAnAchievementsTriggerReportsItOnce()
		{
			var run = new HostRun();
			run.Seed("int\tQbucks\t75\nint\tCoins\t2000\n");
			string buyAndOpenABox = "click Mysterybox_Coins\nwait 1\nclick OK Button\nwait 2\nclick MysteryBox_2\nwait 8\nclick OK Button\nwait 2\n";
			// The run talks to the test server, which logs the achievement call checked below.
			string output = run.RunWithServer("wait 8\ntap TitleCube\nwait 6\nclick Cancel Button\nwait 1\n"
				+ "click 4 settings\nwait 1\nclick GameCenter\nwait 1\nclick Done\nwait 2\nclick 2 shop\nwait 2\n"
				+ buyAndOpenABox + buyAndOpenABox);
			Assert.Contains("achievements/testing -> 200", run.ServerLog);
			Assert.Equal(2, Regex.Matches(output, "GA event: mysterybox:open").Count);
			// the data's mysterybox trigger is 1: the first box reaches it, the second reports nothing
			Assert.Single(Regex.Matches(output, "Social.ReportProgress ach_mysterybox 100"));
			Assert.Contains("Reported achievement", output);
		}

		[Fact]
		public void ALevelIsRecordedAndTheShareAndWatchButtonsReachTheVideoService()
		{
			var run = new HostRun();
			string output = run.Run("wait 8\ntap TitleCube\nwait 6\nwait 90\nclick Quit\nwait 1\nclick OK Button\nwait 3\n"
				+ "click Everyplay/Button\nclick Watch\nclick Close\nwait 1\nclick 4 settings\nwait 1\nclick Video/Play\nwait 1\nclick Video/Share\n");
			// The first "wait 6" comes before the 90-second idle in the level, so recording has to
			// start as the level opens.
			Assert.Contains("Everyplay: start recording", After(output, "wait 6"));
			// Recording stops and the fail screen opens before the "wait 3" that follows this OK.
			string end = After(output, "click OK Button");
			Assert.Contains("Everyplay: stop recording", end);
			Assert.Contains("[screen] open Screen - Level fail", end);
			Assert.Contains("Everyplay: show sharing", After(output, "click Everyplay/Button"));
			Assert.Contains("Everyplay: show", After(output, "click Watch"));
			Assert.Contains("Everyplay: start recording", After(output, "click Video/Play"));
			Assert.Contains("Everyplay: show sharing", After(output, "click Video/Share"));
		}

		[Fact]
		public void FourFingersShowTheConsoleAndTheAudioTestButtonsAndKeyDriveTheirSound()
		{
			var run = new HostRun();
			string output = run.Run("wait 8\ntap TitleCube\nwait 6\ntouches 4\nwait 1\nscreen\n"
				+ "tap 100 1126\nwait 2\ntap 300 1126\ntap 500 1126\nkey Alpha1\nwait 1");
			string shown = After(output, "screen");
			Assert.Contains("[console] shown", shown);
			// the newest log line heads the console
			string before = output.Substring(0, output.IndexOf("> screen", StringComparison.Ordinal));
			string lastLog = before.Split('\n').Last(l => l.Length > 0 && !l.StartsWith("[") && !l.StartsWith(">"));
			// The console shows that line in upper case, right under its "shown" line.
			Assert.Contains("[console] shown\n[console] " + lastLog.ToUpper() + "\n", shown);
			// the test buttons drawn at the top left: play, stop (the loop still plays two seconds later), reset; key 1 plays
			Assert.Contains("[sound] ccb_ingame_RotateCube_Loop", After(output, "tap 100 1126"));
			Assert.Contains("[sound] stop ccb_ingame_RotateCube_Loop", After(output, "tap 300 1126"));
			Assert.Contains("AudioPlayer: Reset", After(output, "tap 500 1126"));
			Assert.Contains("[sound] ccb_ingame_RotateCube_Loop", After(output, "key Alpha1"));
		}

		[Theory]
		[InlineData("german", "Hallo", "Hello", "Hallo")]
		[InlineData("german", "", "Hello", "Hello")]
		[InlineData("german", "", "", "GREETING")]
		[InlineData("american-english", null, "Hello", "Hello")]
		public void AStringFallsBackToTheDefaultLanguageThenToItsKey(string language, string current, string english, string expected)
		{
			LocalizedText text = new LocalizedText();
			text.languageAndString = new Dictionary<string, string>();
			if (current != null) text.AddLocalizedText("german", current);
			text.AddLocalizedText("american-english", english);
			var strings = new Dictionary<string, LocalizedText> { { "GREETING", text } };
			// The string table is swapped for a one-entry table by reflection, so no language data
			// is loaded.
			FieldInfo loaded = typeof(LocalizationManager).GetField("loadedStrings", BindingFlags.NonPublic | BindingFlags.Static);
			loaded.SetValue(null, strings);
			LocalizationManager.currentLanguage = language;
			try
			{
				// The key is asked for in lower case but stored as "GREETING", so the lookup must
				// ignore case.
				Assert.Equal(expected, LocalizationManager.GetFromKey("greeting"));
				Assert.Equal("NO_SUCH_KEY", LocalizationManager.GetFromKey("no_such_key"));
				// With no table loaded at all, the upper-case key comes back.
				loaded.SetValue(null, null);
				Assert.Equal("GREETING", LocalizationManager.GetFromKey("greeting"));
			}
			finally
			{
				loaded.SetValue(null, null);
				LocalizationManager.currentLanguage = LocalizationManager.defaultLanguage;
			}
		}

		[Theory]
		[InlineData(-1, -1, true, true)]
		[InlineData(-1, 0, true, true)]
		[InlineData(1, -1, true, false)]
		[InlineData(1, 0, true, false)]
		[InlineData(0, 1, false, true)]
		[InlineData(0, 0, false, false)]
		public void SavedSoundSettingsDecideWhatAudioSystemPlays(int music, int sound, bool musicOn, bool soundOn)
		{
			FreshPrefs();
			if (music >= 0) PlayerPrefs.SetInt("MusicToggle", music);
			if (sound >= 0) PlayerPrefs.SetInt("SoundToggle", sound);
			GameObject sys = new GameObject("AudioSystem");
			// The object stays inactive while the players and the AudioSystem are added, so the
			// system wakes only at SetActive(true), after the prefs above are set.
			sys.SetActive(false);
			AudioSource theme = Player(sys, "ccb_main_theme_map");
			AudioSource sfx = Player(sys, "ccb_ui_WindowOpen");
			AudioSystem.sharedAudioSystem = null;
			sys.AddComponent<AudioSystem>();
			try
			{
				sys.SetActive(true);
				Assert.Equal(musicOn, AudioSystem.playMusic);
				Assert.Equal(soundOn, AudioSystem.playSFX);
				Assert.Equal(musicOn, theme.isPlaying);
				// PlayByKey finds the player even with sound off; the next assert checks that it
				// did not play.
				Assert.NotNull(AudioSystem.PlayByKey("ccb_ui_WindowOpen"));
				Assert.Equal(soundOn, sfx.isPlaying);
				Assert.Null(AudioSystem.PlayByKey("no_such_sound"));
				// switching music off stops the theme at once; back on starts it again
				AudioSystem.setSettings(soundOn, false);
				Assert.False(theme.isPlaying);
				AudioSystem.setSettings(soundOn, true);
				Assert.True(theme.isPlaying);
			}
			finally
			{
				AudioSystem.sharedAudioSystem = null;
				typeof(AudioSystem).GetField("playerLib", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				UnityEngine.Object.Destroy(sys);
				// Destroy takes effect only at the end of a frame, so one frame is run to finish
				// it.
				EngineHost.Frame();
			}
		}

		[Fact]
		public void ALanguageButtonDestroyedWithItsScreenIsNoLongerRefreshedByATap()
		{
			GameObject go = new GameObject("SettingsTests");
			// The object stays inactive until the language and checkmark are set; activating it
			// adds the button to the shared list.
			go.SetActive(false);
			LanguageButton button = go.AddComponent<LanguageButton>();
			button.language = "german";
			button.checkmark = Child(go, "Checkmark");
			go.SetActive(true);
			Assert.Contains(button, LanguageButton.buttonList);
			UnityEngine.Object.Destroy(go);
			EngineHost.Frame();
			Assert.DoesNotContain(button, LanguageButton.buttonList);
		}

		static AudioSource Player(GameObject parent, string clip)
		{
			GameObject go = new GameObject(clip);
			go.transform.parent = parent.transform;
			AudioSource source = go.AddComponent<AudioSource>();
			// Only the AudioSystem may start this player, so the music test sees its effect alone.
			source.playOnAwake = false;
			// 44100 samples at 44100 Hz give a one-second stereo clip, long enough to count as
			// playing right after it starts.
			source.clip = AudioClip.Create(clip, 44100, 2, 44100, false);
			go.AddComponent<AudioPlayer>();
			return source;
		}
	}
}
