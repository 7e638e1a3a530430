// Stand-in for the Unity engine's Input (UnityEngine): touches, mouse and keys as the host delivers them
// (EngineHost.TouchDown/Move/Up, PressKey). Touch phases are computed per frame; finger 0 also drives the mouse
// (position and button 0); the "Fire1" button is mouse button 0 or left Ctrl, as in Unity's default input set-up.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		static readonly List<(int kind, int finger, Vector2 pos)> events = new List<(int, int, Vector2)>();
		static readonly List<Touch> current = new List<Touch>();
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static Vector3 mouse;

		internal static void Queue(int kind, int finger, Vector2 pos) => events.Add((kind, finger, pos));

		internal static void BeginFrame()
		{
			current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < current.Count; i++)
			{
				Touch t = current[i];
				t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; t.deltaTime = Time.unscaledDeltaTime;
				current[i] = t;
			}
			var blocked = new HashSet<int>();
			var rest = new List<(int, int, Vector2)>();
			foreach (var ev in events)
			{
				int i = current.FindIndex(t => t.fingerId == ev.finger);
				if (blocked.Contains(ev.finger)) { rest.Add(ev); continue; }
				if (ev.kind == 0 && i < 0)
				{
					current.Add(new Touch { fingerId = ev.finger, position = ev.pos, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.unscaledDeltaTime });
					blocked.Add(ev.finger);
				}
				else if (i >= 0)
				{
					Touch t = current[i];
					if (ev.kind != 2)
					{
						t.deltaPosition += ev.pos - t.position;
						t.position = ev.pos;
						if (t.deltaPosition != Vector2.zero) t.phase = TouchPhase.Moved;
					}
					else { t.phase = TouchPhase.Ended; blocked.Add(ev.finger); }
					current[i] = t;
				}
			}
			events.Clear();
			events.AddRange(rest);
			current.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
			if (Finger0 is Touch f0) mouse = new Vector3(f0.position.x, f0.position.y, 0);

			keysUp = keysDown;
			keysDown = new HashSet<KeyCode>(pendingKeys);
			pendingKeys.Clear();
		}

		static Touch? Finger0 => current.Where(t => t.fingerId == 0).Select(t => (Touch?)t).FirstOrDefault();

		/// <summary>
		/// Setting this changes nothing in this stub, where finger 0 always drives the mouse; in
		/// Unity, false stops touches from simulating the mouse.
		/// </summary>
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static Touch[] touches => current.ToArray();
		public static int touchCount => current.Count;
		public static Touch GetTouch(int index) => current[index];
		public static Vector3 mousePosition => mouse;
		/// <summary>
		/// Only button 0 can ever be pressed here, so buttons 1 and 2 always give false, unlike
		/// Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && Finger0?.phase == TouchPhase.Began;
		public static bool GetMouseButtonUp(int button) => button == 0 && Finger0?.phase == TouchPhase.Ended;
		public static bool GetMouseButton(int button) => button == 0 && Finger0 is Touch t && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		/// <summary>
		/// True only on the frame the key went down in this stub, unlike Unity, where GetKey stays
		/// true while the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) => keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
		// Unity's key names: "escape", "space", "a", "left ctrl"...
		static KeyCode Key(string name)
		{
			// An unknown key name gives KeyCode.None and so false here, unlike Unity, which throws
			// an ArgumentException.
			string n = (name ?? "").Replace(" ", "").Replace("ctrl", "control");
			return System.Enum.TryParse(n, true, out KeyCode k) ? k : KeyCode.None;
		}
		/// <summary>
		/// Only "Fire1" is known; any other button name gives false here, unlike Unity, which
		/// throws for a button that is not set up.
		/// </summary>
		public static bool GetButtonDown(string name) => name == "Fire1" && (GetMouseButtonDown(0) || GetKeyDown(KeyCode.LeftControl));
		public static bool GetButtonUp(string name) => name == "Fire1" && (GetMouseButtonUp(0) || GetKeyUp(KeyCode.LeftControl));
		public static bool GetButton(string name) => name == "Fire1" && (GetMouseButton(0) || GetKey(KeyCode.LeftControl));
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, // Escape: by name only (src's GetKeyDown("escape"), the host's "key Escape")
		Alpha1 = 49,
		N = 110,
		LeftControl = 306
	}
}

namespace UnityEngine
{
	// Stand-in for the on-screen keyboard: only its settings are kept.
	public class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
	}
}
