// Not a Unity API: the face this engine stand-in shows to the host program, which plays the part of Unity's
// player. The host registers scene builders and prefab builders, loads the first scene, feeds input (touches,
// keys) and runs frames; it can list the live objects and hear of scene loads, played and stopped sounds and log lines.
// Frame order: input; WWW requests started in earlier frames are let finish; Start (behaviours not yet
// started); FixedUpdate + physics; Update; coroutines; Invokes; LateUpdate; OnGUI; end-of-frame coroutines; queued
// destroys; a pending level load; time advances.
// While a scene builder runs, Awake/OnEnable wait until it returns (then run in creation order); prefab
// builders run in asset mode (their objects are not live and get no messages; Instantiate makes live copies).
// RegisterAsset is an addition: any other asset (Font, Material...) that Resources.Load(path) should give.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly Dictionary<string, Func<Object>> prefabBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static readonly List<Action> later = new List<Action>();
		static (string name, bool additive)? pendingLoad;
		// objects alive when a level load was asked for: only these go with the old level; as in Unity, objects
		// made later in that frame (after the LoadLevel call) are kept in the new level
		static HashSet<GameObject> beforeLoad;
		static float fixedAccum;

		public static float FrameTime = 1f / 30f;
		public static event Action<string> SceneLoaded;
		public static event Action<AudioSource, AudioClip> SoundPlayed;
		// a playing source stopped by the code
		public static event Action<AudioSource> SoundStopped;

		public static void RegisterScene(string name, Action build)
		{
			scenes.RemoveAll(s => s.name == name);
			scenes.Add((name, build));
		}
		public static void RegisterPrefab(string path, Func<GameObject> build) => prefabBuilders[path] = build;
		// any other asset the game loads by path (e.g. a Font it casts an untyped Resources.Load to)
		public static void RegisterAsset(string path, Func<Object> build) => prefabBuilders[path] = build;
		public static void LoadFirstScene(string name) => DoLoad(name, false);

		public static void TouchDown(int fingerId, Vector2 screenPos) => Input.Queue(0, fingerId, screenPos);
		public static void TouchMove(int fingerId, Vector2 screenPos) => Input.Queue(1, fingerId, screenPos);
		public static void TouchUp(int fingerId) => Input.Queue(2, fingerId, default);
		public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);

		public static IEnumerable<GameObject> AllObjects() => Engine.objects.Where(g => Object.Alive(g)).ToArray();

		public static void ApplicationPause(bool paused)
		{
			if (paused) SendAll("OnApplicationFocus", false);
			SendAll("OnApplicationPause", paused);
			if (!paused) SendAll("OnApplicationFocus", true);
		}

		public static void Frame()
		{
			Engine.inFrame = true;
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			WWW.AwaitEarlier();
			MonoBehaviour[] bs = Behaviours();
			foreach (MonoBehaviour b in bs) StartIfNeeded(b);

			fixedAccum += Time.deltaTime;
			while (Time.fixedDeltaTime > 0 && fixedAccum >= Time.fixedDeltaTime)
			{
				fixedAccum -= Time.fixedDeltaTime;
				Time.inFixed = true;
				foreach (MonoBehaviour b in Behaviours()) if (b.live && b.started) Engine.Send(b, "FixedUpdate");
				Rigidbody.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
			}

			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.live) continue;
				StartIfNeeded(b);
				if (b.live) Engine.Send(b, "Update");
			}
			Action[] due = later.ToArray();
			later.Clear();
			foreach (Action a in due)
			{
				try { a(); } catch (Exception e) { Engine.LogException(e); }
			}
			Engine.ResumeRoutines(false);
			Engine.RunInvokes();
			foreach (MonoBehaviour b in Behaviours()) if (b.live && b.started) Engine.Send(b, "LateUpdate");
			foreach (MonoBehaviour b in Behaviours()) if (b.live && b.started) Engine.Send(b, "OnGUI");
			AudioSource.Tick(Time.unscaledDeltaTime);
			Engine.ResumeRoutines(true);
			Engine.RunDestroyQueue();
			if (pendingLoad is var (n, add))
			{
				pendingLoad = null;
				DoLoad(n, add);
			}
			Time.EndFrame();
			Engine.inFrame = false;
		}

		static MonoBehaviour[] Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject g in Engine.objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.comps) if (c is MonoBehaviour b) list.Add(b);
			return list.ToArray();
		}

		static void StartIfNeeded(MonoBehaviour b)
		{
			if (b.started || !b.live || b.destroyed) return;
			b.started = true;
			Engine.Send(b, "Start");
		}

		static void SendAll(string msg, object arg)
		{
			foreach (MonoBehaviour b in Behaviours()) if (b.live) Engine.Send(b, msg, arg, true);
		}

		// ---- engine-internal services ----
		internal static void Later(Action a) => later.Add(a);
		internal static void RaiseSound(AudioSource s, AudioClip c) => SoundPlayed?.Invoke(s, c);
		internal static void RaiseStop(AudioSource s) => SoundStopped?.Invoke(s);
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
		internal static void RequestLoad(string name, bool additive)
		{
			if (SceneIndex(name) < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pendingLoad = (name, additive);
			if (beforeLoad == null) beforeLoad = new HashSet<GameObject>(Engine.objects);
		}

		static void DoLoad(string name, bool additive)
		{
			int index = SceneIndex(name);
			if (index < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded: no such scene."); return; }
			if (!additive)
				foreach (GameObject g in Engine.objects.ToArray())
					if (Object.Alive(g) && g.transform.parentT == null && !g.dontDestroy && (beforeLoad == null || beforeLoad.Contains(g))) Engine.DestroyNow(g);
			beforeLoad = null;
			Application.loadedLevelName = name;
			Application.loadedLevel = index;
			Time.levelStart = Time.time;
			Engine.deferDepth++;
			try { scenes[index].build(); }
			catch (Exception e) { Engine.LogException(e); }
			finally { Engine.EndDefer(); }
			SendAll("OnLevelWasLoaded", index);
			SceneLoaded?.Invoke(name);
		}

		internal static Object Prefab(string path)
		{
			if (prefabs.TryGetValue(path, out Object o) && Object.Alive(o)) return o;
			if (!prefabBuilders.TryGetValue(path, out Func<Object> build)) return null;
			Engine.buildingAsset++;
			try { o = build(); }
			finally { Engine.buildingAsset--; }
			// a prefab is an asset, never live: its root counts as active so that copies of it are
			if (o is GameObject g) g.activeFlag = true;
			return prefabs[path] = o;
		}
	}
}
