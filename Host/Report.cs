// Host: what the `screen` and `prefs` commands print, read from the scene objects and the game's own state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	static class Report
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		// the character a portrait shows (the renderer keeps its key private)
		static readonly System.Reflection.FieldInfo Assigned = typeof(PortraitRenderer).GetField("assignedTalbenia", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

		public static void Screen()
		{
			// A single snapshot of the live objects serves the screen list and the per-object
			// lines.
			List<GameObject> all = EngineHost.AllObjects().Where(g => g != null).ToList();
			List<string> screens = all.Where(g => g.activeInHierarchy && g.name.StartsWith("Screen - ")).Select(g => g.name).ToList();
			System.Console.WriteLine("[screen] scene: " + Application.loadedLevelName);
			System.Console.WriteLine("[screen] active: " + (screens.Count == 0 ? "(none)" : string.Join(", ", screens)));
			foreach (GameObject go in all)
			{
				if (!go.activeInHierarchy) continue;
				UIBasicSprite bar = go.GetComponent<UIBasicSprite>();
				// An enabled Filled sprite is reported as a bar; a fillAmount of 0.25 prints
				// "25%". The HUD's stars and power circles are Filled sprites and appear here.
				if (bar != null && bar.enabled && bar.type == UIBasicSprite.Type.Filled)
					System.Console.WriteLine("[bar] " + Program.PathOf(go) + ": " + Mathf.RoundToInt(bar.fillAmount * 100) + "%");
				PortraitRenderer pr = go.GetComponent<PortraitRenderer>();
				// Only a non-empty string key is printed.
				if (pr != null && Assigned.GetValue(pr) is string who && who.Length > 0)
					System.Console.WriteLine("[portrait] " + Program.PathOf(go) + ": " + who);
				UILabel l = go.GetComponent<UILabel>();
				// This check skips only the label line; the bar and portrait lines for the same
				// object have already been printed.
				if (l == null || !l.enabled || string.IsNullOrEmpty(l.text)) continue;
				// Line breaks are printed as \n, so each label stays on one output line.
				System.Console.WriteLine("[label] " + Program.PathOf(go) + ": " + l.text.Replace("\n", "\\n"));
			}
			foreach (global::Console con in Object.FindObjectsOfType<global::Console>())
				if (con.transform.localPosition.y < 5f)
				{
					System.Console.WriteLine("[console] shown");
					foreach (TextMesh tm in con.GetComponentsInChildren<TextMesh>())
						if (!string.IsNullOrEmpty(tm.text)) System.Console.WriteLine("[console] " + tm.text);
				}
			// Each value goes through Try, so a manager that is missing or not yet set up prints
			// "-" instead of ending the report.
			System.Console.WriteLine("[state] score " + Try(() => Logic.mainLogic != null ? Logic.mainLogic.score.ToString() : "-")
				+ ", coins " + Try(() => Statistics.globalStats.GetCoins().ToString())
				+ ", netrinos " + Try(() => Statistics.globalStats.GetNetrinos().ToString())
				+ ", lives " + Try(() => Statistics.globalStats.GetLives().ToString()));
			// Block lines are printed only in the "Game" scene.
			if (Application.loadedLevelName == "Game") Blocks();
		}

		static string Try(Func<string> f)
		{
			try { return f(); } catch (Exception) { return "-"; }
		}

		// The blocks nearest the camera (the face turned to the player), with colour and screen point.
		static void Blocks()
		{
			Camera cam = Camera.main;
			if (CubeManager.currentCubes == null || cam == null) { System.Console.WriteLine("[blocks] (no cube)"); return; }
			// Side 0 is used when there is no rotator.
			int side = Rotator.mainRotator != null ? Rotator.mainRotator.StickySide : 0;
			List<KeyValuePair<Cube, Vector3>> pts = new List<KeyValuePair<Cube, Vector3>>();
			foreach (Cube c in CubeManager.currentCubes)
			{
				// Inactive blocks, and blocks without an object, are left out of both the count
				// and the list.
				if (c == null || !c.active || c.cubeObject == null) continue;
				pts.Add(new KeyValuePair<Cube, Vector3>(c, cam.WorldToScreenPoint(c.cubeObject.transform.position)));
			}
			if (pts.Count == 0) { System.Console.WriteLine("[blocks] (none active)"); return; }
			// The front face is the set of blocks within 0.5 of the smallest screen depth. With
			// depths 10.0, 10.3 and 12, the first two are listed. They are sorted into rows from
			// the top down by rounded y, then left to right.
			float near = pts.Min(p => p.Value.z);
			var front = pts.Where(p => p.Value.z < near + 0.5f).OrderByDescending(p => Mathf.Round(p.Value.y)).ThenBy(p => p.Value.x);
			System.Console.WriteLine("[cube] " + pts.Count + " blocks");
			System.Console.WriteLine("[blocks] side " + side + ":");
			foreach (var p in front)
			{
				int col = p.Key.GetSideColor(side, false);
				// the idle hint: blocks linked to their colour glow (CubeFXRenderer's highlight)
				bool glow = CubeFXRenderer.highlightHint && p.Key.innerCubeRenderer.linkedRenderers[side] != null && p.Key.innerCubeRenderer.linkedRenderers[side].Count > 0;
				System.Console.WriteLine("[block] " + CubeManager.debugColor(col) + " at " + p.Value.x.ToString("0", Inv) + " " + p.Value.y.ToString("0", Inv) + (glow ? " (hint)" : ""));
			}
		}

		// The saved preferences, from the file PlayerPrefs writes (type, key, value per line).
		public static void Prefs()
		{
			// Saved first, so the file holds the current values.
			PlayerPrefs.Save();
			string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
			// The variable wins; otherwise the working directory is searched, lower-case name
			// first.
			if (string.IsNullOrEmpty(file)) file = PrefsDefault();
			if (file == null || !File.Exists(file)) { System.Console.WriteLine("[prefs] (none saved)"); return; }
			foreach (string l in File.ReadAllLines(file))
			{
				string[] p = l.Split('\t');
				// A line with exactly three tab-separated fields prints as "key = value". Other
				// lines print as they are, and anything over 160 characters is cut and ends in
				// "...".
				string v = p.Length == 3 ? p[1] + " = " + p[2] : l;
				System.Console.WriteLine("[prefs] " + (v.Length > 160 ? v.Substring(0, 160) + "..." : v));
			}
		}

		static string PrefsDefault()
		{
			foreach (string f in new[] { "playerprefs.txt", "PlayerPrefs.txt" })
				if (File.Exists(f)) return f;
			return null;
		}
	}
}
