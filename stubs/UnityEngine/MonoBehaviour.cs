// Stand-in for the Unity engine's MonoBehaviour (UnityEngine): messages called by name through reflection
// (private ones too) as Unity does (Awake, OnEnable, OnDisable, Start, Update, OnDestroy, SendMessage...),
// coroutines (yield null, WaitForSeconds, WaitForEndOfFrame, nested Coroutine/IEnumerator, WWW) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator it;
		internal string method;
		internal bool done;
		internal int kind; // 0 next frame, 1 seconds, 2 end of frame, 3 child routine, 4 WWW
		internal int frame;
		internal float wake;
		internal Coroutine child, parent;
		internal WWW www;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started, live, destroyedMsg;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => Begin(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null); }
			catch (TargetInvocationException ex) { Engine.LogException(ex.InnerException); return null; }
			return Begin(e, methodName);
		}
		Coroutine Begin(IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartRoutine(this, routine, method);
		}
		public void StopCoroutine(string methodName) => Engine.StopRoutines(this, c => c.method == methodName);
		public void StopAllCoroutines() => Engine.StopRoutines(this, null);

		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, at = Time.time + time, rate = -1 });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName);
		public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.owner == this && i.name == methodName);
	}

	internal static partial class Engine
	{
		// ---- messages ----
		static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo zero = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && zero == null) zero = m;
					else if (n == 1 && one == null) one = m;
				}
			return methodCache[key] = withArg ? one ?? zero : zero ?? one;
		}

		// Calls the message on the behaviour if it has it; an IEnumerator result is run as a coroutine.
		internal static bool Send(MonoBehaviour b, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(b.GetType(), name, hasArg);
			if (m == null) return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { hasArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
				object r = m.Invoke(b, args);
				if (r is IEnumerator e && Object.Alive(b) && b.go.activeInHierarchy) StartRoutine(b, e, null);
			}
			catch (TargetInvocationException ex) { LogException(ex.InnerException); }
			catch (ArgumentException ex) { LogException(ex); }
			return true;
		}

		internal static void SendTo(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject g in targets.ToArray())
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour b && !b.destroyed && Send(b, name, value, value != null)) any = true;
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void LogException(Exception e)
		{
			if (e == null) return;
			string first = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
			Debug.LogError(e.GetType().Name + ": " + e.Message + (first != null ? " (" + first + ")" : ""));
		}

		// ---- Awake / OnEnable / OnDisable as objects are created, activated, enabled ----
		internal static int deferDepth, buildingAsset;
		static readonly List<Component> deferred = new List<Component>();

		internal static void Refresh(Component c)
		{
			if (deferDepth > 0) { deferred.Add(c); return; }
			if (c.destroyed || c.go == null || c.go.isAsset) return;
			if (!c.awoken && c.go.activeInHierarchy)
			{
				c.awoken = true;
				if (c is MonoBehaviour mb) Send(mb, "Awake");
				else c.EngineAwake();
			}
			if (!(c is MonoBehaviour b) || b.destroyed) return;
			bool act = b.go.activeInHierarchy, should = act && b.enabled;
			if (should != b.live)
			{
				b.live = should;
				Send(b, should ? "OnEnable" : "OnDisable");
			}
			if (!act) StopRoutines(b, null);
		}

		internal static void RefreshTree(GameObject g)
		{
			var all = new List<GameObject>();
			g.Collect(all, true);
			foreach (Component c in all.SelectMany(x => x.comps).ToArray()) Refresh(c);
		}

		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			Component[] list = deferred.ToArray();
			deferred.Clear();
			foreach (Component c in list) Refresh(c);
		}

		// ---- coroutines ----
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static bool inEndOfFrame, inFrame;

		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator it, string method)
		{
			var c = new Coroutine { owner = b, it = it, method = method };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try { more = c.it.MoveNext(); }
				catch (Exception e) { LogException(e); more = false; }
				// a routine that ran to its end completes (and wakes its waiter) even if it was stopped in that step
				if (!more) { Finish(c); return; }
				if (c.done) return;
				object y = c.it.Current;
				// between frames (the host calling in) counts as the end of the last frame
				c.frame = inFrame ? Time.frameCount : Time.frameCount - 1;
				switch (y)
				{
					case WaitForSeconds w: c.kind = 1; c.wake = Time.time + w.seconds; return;
					case WaitForEndOfFrame _: c.kind = 2; if (inEndOfFrame) c.frame++; return;
					case Coroutine sub:
						if (sub.done) { c.kind = 0; return; }
						c.kind = 3; c.child = sub; sub.parent = c; return;
					case IEnumerator e:
						Coroutine s2 = StartRoutine(c.owner, e, null);
						if (s2.done) continue;
						c.kind = 3; c.child = s2; s2.parent = c; return;
					case WWW www: c.kind = 4; c.www = www; return;
					default: c.kind = 0; return;
				}
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			Coroutine p = c.parent;
			if (p != null && !p.done && p.child == c) { p.child = null; Step(p); }
		}

		internal static void StopRoutines(MonoBehaviour b, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in routines)
				if (c.owner == b && (match == null || match(c))) c.done = true;
		}

		internal static void ResumeRoutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			int f = Time.frameCount;
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done) continue;
				if (!Object.Alive(c.owner) || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				bool ready = endOfFrame ? c.kind == 2 && c.frame <= f
					: c.kind == 0 ? c.frame < f
					: c.kind == 1 ? c.frame < f && Time.time >= c.wake
					: c.kind == 4 && c.www.isDone;
				if (ready) Step(c);
			}
			inEndOfFrame = false;
			routines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----
		internal class Invocation { public MonoBehaviour owner; public string name; public float at, rate; }
		internal static readonly List<Invocation> invokes = new List<Invocation>();

		internal static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (!Object.Alive(i.owner)) { invokes.Remove(i); continue; }
				if (Time.time < i.at) continue;
				if (i.rate <= 0) invokes.Remove(i); else i.at += i.rate;
				// With no parameterless method, Send falls back to a one-parameter method and
				// passes its default value or null, whereas Unity's Invoke calls only
				// parameterless methods and logs this error otherwise.
				if (!Send(i.owner, i.name))
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
			}
		}
	}
}
