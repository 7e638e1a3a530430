// The start: registers the scenes, loads "Preload" and plays the typed commands (see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	static class Program
	{
		/// <summary>
		/// Numbers are parsed and printed with the invariant culture, so "0.5" means half a second
		/// whatever the machine's locale.
		/// </summary>
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		/// <summary>
		/// The names of the tracked screens that were active at the last check. CheckScreens
		/// replaces the set each time.
		/// </summary>
		static HashSet<string> shown = new HashSet<string>();

		static int Main(string[] args)
		{
			TextReader input = System.Console.In;
			if (args.Length > 0)
			{
				if (!File.Exists(args[0])) { System.Console.WriteLine("[host] no such file: " + args[0]); return 1; }
				// With a file argument, commands come from that file; otherwise they come from
				// standard input.
				input = new StreamReader(args[0]);
			}
			// The hooks are attached before the first scene loads, so sounds and scene changes
			// during loading are printed too.
			EngineHost.SceneLoaded += name => System.Console.WriteLine("[scene] " + name);
			EngineHost.SoundPlayed += (src, clip) => System.Console.WriteLine("[sound] " + (clip != null ? clip.name : "(no clip)"));
			EngineHost.SoundStopped += src => System.Console.WriteLine("[sound] stop " + (src.clip != null ? src.clip.name : "(no clip)"));
			Scenes.Register();
			// The click driver is made before any scene loads and is kept across scene loads.
			ClickDriver.Create();
			Guard(() => EngineHost.LoadFirstScene("Preload"));
			// The first check prints every tracked screen that loading opened.
			CheckScreens();
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				// Blank lines and lines starting with # are skipped without being echoed.
				if (line.Length == 0 || line.StartsWith("#")) continue;
				System.Console.WriteLine("> " + line);
				if (line == "quit") break;
				Guard(() => Run(line));
			}
			System.Console.Out.Flush();
			// The player quits: threads the game started (the chat client's reader) end with it.
			Environment.Exit(0);
			return 0;
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { System.Console.WriteLine("[host] error: " + e); }
		}

		static void Frame()
		{
			// A frame that throws is logged, and the screens are still checked, so the open and
			// close lines stay in step.
			try { EngineHost.Frame(); }
			catch (Exception e) { System.Console.WriteLine("[host] frame error: " + e); }
			CheckScreens();
		}

		static void Frames(float seconds)
		{
			// Rounds up to whole frames and never runs fewer than one. With a frame time of 0.02
			// s, "wait 0.1" runs 5 frames, "wait 0.11" runs 6, and "wait 0" runs 1. The 1e-4 keeps
			// float error on an exact multiple from adding a frame.
			int n = Math.Max(1, (int)Math.Ceiling(seconds / EngineHost.FrameTime - 1e-4));
			for (int i = 0; i < n; i++) Frame();
		}

		static bool Tracked(GameObject go)
		{
			string n = go.name;
			return n.StartsWith("Screen - ") || n == "Popup" || n == "PopupBig" || n == "SpeechBubble";
		}

		// Prints screens opening and closing since the last check.
		static void CheckScreens()
		{
			HashSet<string> now = new HashSet<string>();
			foreach (GameObject go in EngineHost.AllObjects())
				if (go != null && Tracked(go) && go.activeInHierarchy) now.Add(go.name);
			// Close lines are printed before open lines.
			foreach (string s in shown) if (!now.Contains(s)) System.Console.WriteLine("[screen] close " + s);
			foreach (string s in now) if (!shown.Contains(s)) System.Console.WriteLine("[screen] open " + s);
			shown = now;
		}

		static void Run(string line)
		{
			// A null separator splits on any whitespace. w[0] always exists because Main passes
			// only trimmed, non-empty lines.
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// The text after the command word: "click OK Button" gives "OK Button".
			string rest = line.Substring(w[0].Length).Trim();
			switch (w[0])
			{
				case "wait":
					float s;
					if (w.Length < 2 || !float.TryParse(w[1], NumberStyles.Float, Inv, out s)) { System.Console.WriteLine("[host] usage: wait SECONDS"); return; }
					Frames(s);
					break;
				case "click":
					Click(rest);
					break;
				case "tap":
					Tap(w, rest);
					break;
				case "swipe":
					Swipe(w);
					break;
				case "touches":
					int n;
					if (w.Length < 2 || !int.TryParse(w[1], out n) || n < 1) { System.Console.WriteLine("[host] usage: touches N"); return; }
					// Each finger gets its own point; with "touches 3", finger 2 goes down at
					// (220, 180).
					for (int i = 0; i < n; i++) EngineHost.TouchDown(i, new Vector2(100 + 60 * i, 100 + 40 * i));
					Frame();
					for (int i = 0; i < n; i++) EngineHost.TouchUp(i);
					Frame();
					break;
				case "key":
					KeyCode k;
					// Key names are matched without regard to case, so "escape" gives
					// KeyCode.Escape.
					if (w.Length < 2 || !Enum.TryParse(w[1], true, out k)) { System.Console.WriteLine("[host] unknown key: " + rest); return; }
					EngineHost.PressKey(k);
					Frame();
					break;
				case "type":
					TypeText(w, line);
					break;
				case "screen":
					Report.Screen();
					break;
				case "prefs":
					Report.Prefs();
					break;
				default:
					System.Console.WriteLine("[host] unknown command: " + w[0]);
					break;
			}
		}

		// Active object by name, or by path a/b/c (the end of its path); "NAME#N" picks the N-th of several
		// (in creation order), else the last made of those preferred (buttons, colliders).
		public static GameObject FindActive(string name, Func<GameObject, bool> prefer = null)
		{
			int nth = 0, hash = name.LastIndexOf('#');
			// The suffix counts only after the first character and only when it is a number. "OK
			// Button#2" looks for the second "OK Button", while "#2" and "a#b" are searched as
			// whole names. "#0" is stripped and falls back to the default choice.
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
			else nth = 0;
			List<GameObject> hits = new List<GameObject>();
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (go == null || !go.activeInHierarchy) continue;
				string path = PathOf(go);
				// A name with a slash matches a whole path or a path ending at a segment boundary.
				// "ScorePanel/Score" matches "NGUI/Game HUD/TopLeftPanel/ScorePanel/Score" but not
				// ".../MyScorePanel/Score".
				if (name.Contains("/") ? path == name || path.EndsWith("/" + name) : go.name == name)
					hits.Add(go);
			}
			// N counts from 1 in the order AllObjects returns objects. An out-of-range N gives
			// null instead of falling back.
			if (nth > 0) return nth <= hits.Count ? hits[nth - 1] : null;
			if (hits.Count == 0) return null;
			// Takes the last preferred hit; when none is preferred, the last hit of all.
			if (prefer != null) { GameObject p = hits.LastOrDefault(prefer); if (p != null) return p; }
			return hits[hits.Count - 1];
		}

		public static string PathOf(GameObject go)
		{
			string p = go.name;
			// Built root first, for example "NGUI/Game HUD/PauseButton".
			for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}

		static void Click(string name)
		{
			if (name.Length == 0) { System.Console.WriteLine("[host] usage: click NAME"); return; }
			GameObject go = FindActive(name, g => g.GetComponent<UIButton>() != null || g.GetComponent<Collider>() != null);
			if (go == null) { System.Console.WriteLine("[host] no active object named " + name); return; }
			// Delivered during the next frame's Update, where NGUI's UICamera handles input.
			ClickDriver.Pending = () => { if (!UICamera.Click(go)) System.Console.WriteLine("[host] cannot click " + name + " (inactive or collider off)"); };
			Frame();
		}

		static void Tap(string[] w, string rest)
		{
			Vector2 p;
			float x, y;
			// The coordinate form needs exactly two numbers. Anything else is treated as a name,
			// so "tap 10 abc" looks for an object named "10 abc".
			if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, Inv, out x) && float.TryParse(w[2], NumberStyles.Float, Inv, out y))
				p = new Vector2(x, y);
			else
			{
				if (rest.Length == 0) { System.Console.WriteLine("[host] usage: tap NAME | tap X Y"); return; }
				GameObject go = FindActive(rest);
				if (go == null) { System.Console.WriteLine("[host] no active object named " + rest); return; }
				Camera cam = ViewOf(go);
				if (cam == null) { System.Console.WriteLine("[host] no camera sees " + rest); return; }
				// The screen point of the object's pivot; the depth in z is dropped.
				Vector3 sp = cam.WorldToScreenPoint(go.transform.position);
				p = new Vector2(sp.x, sp.y);
			}
			System.Console.WriteLine("[host] tap at " + p.x.ToString("0", Inv) + " " + p.y.ToString("0", Inv));
			EngineHost.TouchDown(0, p);
			Frame();
			// Touch-down and touch-up each get a frame of their own, so the game sees the press
			// and the release separately.
			EngineHost.TouchUp(0);
			Frame();
		}

		// The camera an object is seen through: its UI root's camera for NGUI objects, else the main camera.
		static Camera ViewOf(GameObject go)
		{
			UIRoot root = go.GetComponentInParent<UIRoot>();
			if (root != null)
				foreach (UICamera uc in root.GetComponentsInChildren<UICamera>())
					if (uc.GetComponent<Camera>() != null) return uc.GetComponent<Camera>();
			return Camera.main;
		}

		static void Swipe(string[] w)
		{
			float[] v = new float[5];
			// The duration defaults to 0.3 s when no fifth number is given. Words after the fifth
			// number are ignored.
			v[4] = 0.3f;
			if (w.Length < 5) { System.Console.WriteLine("[host] usage: swipe X1 Y1 X2 Y2 [SECONDS]"); return; }
			for (int i = 1; i < w.Length && i <= 5; i++)
				if (!float.TryParse(w[i], NumberStyles.Float, Inv, out v[i - 1])) { System.Console.WriteLine("[host] bad number: " + w[i]); return; }
			Vector2 a = new Vector2(v[0], v[1]), b = new Vector2(v[2], v[3]);
			// At least two move steps. With a 0.02 s frame time, 0.3 s gives 15 moves, so the
			// swipe takes 17 frames including down and up.
			int n = Math.Max(2, (int)Math.Round(v[4] / EngineHost.FrameTime));
			EngineHost.TouchDown(0, a);
			Frame();
			for (int i = 1; i <= n; i++)
			{
				// The last step, at i = n, lands exactly on the end point.
				EngineHost.TouchMove(0, Vector2.Lerp(a, b, (float)i / n));
				Frame();
			}
			EngineHost.TouchUp(0);
			Frame();
		}

		static void TypeText(string[] w, string line)
		{
			if (w.Length < 2) { System.Console.WriteLine("[host] usage: type NAME TEXT"); return; }
			// The text is everything after the NAME word, trimmed: "type NameInput Ann Lee" gives
			// "Ann Lee", and the text may be empty.
			string text = line.Substring(line.IndexOf(w[1], StringComparison.Ordinal) + w[1].Length).Trim();
			GameObject go = FindActive(w[1], g => g.GetComponent<UIInput>() != null);
			// A UIInput on the object itself comes first, then the first one in its children.
			UIInput input = go == null ? null : (go.GetComponent<UIInput>() ?? go.GetComponentInChildren<UIInput>());
			UIPopupList list = go == null ? null : go.GetComponent<UIPopupList>();
			// a popup list: TEXT picks its item, as the player's choice in the list would
			if (list != null && input == null) { list.value = text; Frame(); return; }
			if (input == null) { System.Console.WriteLine("[host] no active input named " + w[1]); return; }
			input.value = text;
			Frame();
		}
	}

	// Runs a queued click inside a frame (first Update of the frame), as NGUI's UICamera would.
	class ClickDriver : MonoBehaviour
	{
		/// <summary>
		/// One pending click at a time. Click sets it, and the next Update consumes it.
		/// </summary>
		public static Action Pending;

		public static void Create()
		{
			GameObject go = new GameObject("[host input]");
			// The driver object survives scene loads, so clicks keep working after any scene
			// change.
			Object.DontDestroyOnLoad(go);
			go.AddComponent<ClickDriver>();
		}

		void Update()
		{
			Action a = Pending;
			// The slot is cleared before the action runs, so a throwing action is not run again,
			// and a click queued during the action is kept for the next frame.
			Pending = null;
			if (a != null) a();
		}
	}
}
