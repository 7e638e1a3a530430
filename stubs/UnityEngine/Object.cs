// Stand-in for the Unity engine's Object base class (UnityEngine): identity, Unity's "fake null" (a destroyed
// object compares equal to null), Destroy (end of frame) / DestroyImmediate, DontDestroyOnLoad, FindObjectOfType(s)
// and Instantiate as a deep copy of a GameObject hierarchy (fields copied by reflection as Unity serializes them,
// references into the copied hierarchy remapped to the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] int instanceId = ++nextId;
		[NonSerialized] string objName = "";

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => objName;
		internal virtual void SetName(string n) => objName = n ?? "";
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => instanceId;
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;

		internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.destroyQueue.Add((obj, Time.time + t));
		}
		public static void DestroyObject(Object obj, float t = 0f) => Destroy(obj, t);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			// A child's call marks its whole root hierarchy here. Unity instead warns that
			// DontDestroyOnLoad only works for root GameObjects or components on them, and does
			// not keep a child.
			if (Alive(g)) g.transform.root.gameObject.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll(type, true)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T), false).ConvertAll(o => (T)o).ToArray();

		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);

		// Non-scene objects (materials, textures...): a memberwise copy, overridden where state must not be shared.
		internal virtual Object CloneAsset()
		{
			var c = (Object)MemberwiseClone();
			c.instanceId = ++nextId;
			c.name = name + "(Clone)";
			return c;
		}
	}

	internal static partial class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();

		// Every component of the type (interfaces too) on active scene objects, as Unity's FindObject(s)OfType.
		internal static List<Object> FindAll(Type type, bool firstOnly)
		{
			var res = new List<Object>();
			if (type == null) return res;
			foreach (GameObject g in objects.ToArray())
			{
				if (!Object.Alive(g) || !g.activeInHierarchy) continue;
				// When the asked type is GameObject or one of its bases, such as Object, only
				// GameObjects are gathered and their components are skipped. Unity's
				// FindObjectsOfType(typeof(Object)) gives components as well.
				if (type.IsAssignableFrom(typeof(GameObject))) { res.Add(g); if (firstOnly) return res; continue; }
				foreach (Component c in g.comps)
				{
					if (!type.IsInstanceOfType(c) || c.destroyed) continue;
					res.Add(c);
					if (firstOnly) return res;
				}
			}
			return res;
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is GameObject g)
			{
				var all = new List<GameObject>();
				g.Collect(all, true);
				foreach (GameObject x in all)
					foreach (Component c in x.comps.ToArray())
						if (c is MonoBehaviour b) Unload(b);
				foreach (GameObject x in all)
				{
					foreach (Component c in x.comps) c.destroyed = true;
					x.destroyed = true;
				}
				Transform p = g.transform.parentT;
				if (p != null) p.children.Remove(g.transform);
				objects.RemoveAll(o => o.destroyed);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b) Unload(b);
				c.destroyed = true;
				c.gameObject?.comps.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Unload(MonoBehaviour b)
		{
			if (b.live) { b.live = false; Send(b, "OnDisable"); }
			StopRoutines(b, null);
			invokes.RemoveAll(i => i.owner == b);
			if (b.awoken && !b.destroyedMsg) { b.destroyedMsg = true; Send(b, "OnDestroy"); }
		}

		internal static void RunDestroyQueue()
		{
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				var (o, at) = destroyQueue[i];
				if (at > Time.time) continue;
				destroyQueue.RemoveAt(i--);
				DestroyNow(o);
			}
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
				return original.CloneAsset();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component src, Component dst)>();
			GameObject copy;
			deferDepth++;
			try
			{
				copy = CopyTree(srcRoot, null, map, pairs);
				copy.name = srcRoot.name + "(Clone)";
				Transform st = srcRoot.transform, ct = copy.transform;
				ct.lp = pos ?? st.position;
				ct.lr = rot ?? st.rotation;
				ct.ls = st.ls;
				foreach (var (s, d) in pairs) CopyFields(s, d, map);
			}
			finally { EndDefer(); }
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var dst = new GameObject(src.name);
			dst.layer = src.layer; dst.tag = src.tag; dst.activeFlag = src.activeFlag;
			map[src] = dst; map[src.transform] = dst.transform;
			Transform st = src.transform, dt = dst.transform;
			if (parent != null) { dt.parentT = parent; parent.children.Add(dt); }
			dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls;
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = dst.AttachNew(c.GetType(), true);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform ch in st.children.ToArray()) CopyTree(ch.gameObject, dt, map, pairs);
			return dst;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Fields Unity would serialize: for the game's own types, public or [SerializeField] ones; for stand-in
		// types (this engine, the plug-in stand-ins) every instance field. Never [NonSerialized], readonly or const.
		static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool game = t.Assembly.GetName().Name == "Assembly-CSharp";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || f.IsLiteral) continue;
					if (game && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					list.Add(f);
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				if (TryCopy(f.GetValue(src), map, out object v)) f.SetValue(dst, v);
		}

		static bool TryCopy(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			// Every value type is copied whole here, including custom structs without
			// [Serializable]. Unity does not serialize such structs, so in Unity the clone keeps
			// its own initial value for that field.
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
			if (v is Delegate) return false;
			// A plain object, array or list met twice is copied once, so references shared in the
			// original stay shared in the clone. Unity's serializer, without [SerializeReference],
			// gives each field its own copy.
			if (map.TryGetValue(v, out object done)) { result = done; return true; }
			Type t = v.GetType();
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(TryCopy(a.GetValue(i), map, out object e) ? e : a.GetValue(i), i);
				result = na; return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) nl.Add(TryCopy(e, map, out object ce) ? ce : e);
				result = nl; return true;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !(t.Namespace ?? "").StartsWith("System"))
			{
				object n;
				try { n = Activator.CreateInstance(t, true); } catch (Exception) { n = RuntimeHelpers.GetUninitializedObject(t); }
				map[v] = n;
				CopyFields(v, n, map);
				result = n; return true;
			}
			return false;
		}
	}
}
