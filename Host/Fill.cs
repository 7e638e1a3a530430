// Host helpers: building scene objects and filling a component's serialized fields as a scene file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	/// <summary>
	/// Static helpers that the scene builders and Fill share. They create objects, get or add
	/// components, and read or write fields by name through reflection.
	/// </summary>
	static class B
	{
		// New object under parent (or a root when parent is null) with the given components.
		public static GameObject N(Transform parent, string name, params Type[] comps)
		{
			GameObject go = new GameObject(name);
			// SetParent with worldPositionStays false keeps the new object's local position,
			// rotation and scale. A child therefore starts at its parent's origin, not at the
			// world origin.
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (Type t in comps) go.AddComponent(t);
			return go;
		}

		/// <summary>
		/// A null parent makes a root object, the same as the Transform overload.
		/// </summary>
		public static GameObject N(GameObject parent, string name, params Type[] comps)
		{
			return N(parent == null ? null : parent.transform, name, comps);
		}

		// New root, inactive until the scene is activated.
		public static GameObject Root(string name, params Type[] comps)
		{
			GameObject go = new GameObject(name);
			// The object is switched off before any component is added, so Unity defers each
			// component's Awake until the root is activated.
			go.SetActive(false);
			foreach (Type t in comps) go.AddComponent(t);
			return go;
		}

		// Finds or creates the path a/b/c under root; components go on the last part.
		public static GameObject P(GameObject root, string path, params Type[] comps)
		{
			Transform cur = root.transform;
			// Each segment is looked up with Transform.Find among the current object's direct
			// children, and is created only when it is missing. For example,
			// "TopLeftPanel/ScorePanel" reuses TopLeftPanel if it exists and then adds ScorePanel
			// beneath it.
			foreach (string part in path.Split('/'))
			{
				Transform next = cur.Find(part);
				if (next == null) next = N(cur, part).transform;
				cur = next;
			}
			// A component is added only when the object lacks one of that type. Calling P again
			// with the same path and types changes nothing.
			foreach (Type t in comps)
				if (cur.gameObject.GetComponent(t) == null) cur.gameObject.AddComponent(t);
			return cur.gameObject;
		}

		public static T C<T>(GameObject go) where T : Component
		{
			T c = go.GetComponent<T>();
			// Get-or-add: an existing component of type T is returned instead of adding a second
			// one.
			return c != null ? c : go.AddComponent<T>();
		}

		public static T P<T>(GameObject root, string path) where T : Component
		{
			return C<T>(P(root, path));
		}

		// Sets a field (public or private) by name.
		public static void Set(object target, string field, object value)
		{
			// A missing field is logged and ignored rather than thrown. The value must fit the
			// field's type, or FieldInfo.SetValue throws; B.Set(player, "volume", 1f) needs a
			// float field.
			FieldInfo f = FindField(target.GetType(), field);
			if (f == null) { System.Console.WriteLine("[host] no field " + target.GetType().Name + "." + field); return; }
			f.SetValue(target, value);
		}

		public static object Get(object target, string field)
		{
			FieldInfo f = FindField(target.GetType(), field);
			// Null means either that there is no such field or that the field holds null.
			return f == null ? null : f.GetValue(target);
		}

		static FieldInfo FindField(Type t, string name)
		{
			// With DeclaredOnly the lookup is done type by type up the base chain. GetField on a
			// derived type does not return private fields declared in a base class. The nearest
			// declaration wins when names repeat.
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			return null;
		}

		public static UILabel Label(GameObject parent, string name, string text)
		{
			// Reuses an existing child and label, and always overwrites its text.
			UILabel l = C<UILabel>(P(parent, name));
			l.text = text;
			return l;
		}

		public static UILabel LocLabel(GameObject parent, string name, string key)
		{
			GameObject go = P(parent, name);
			// The UILabel is put on first, so the object already carries the label that
			// LocalizedUILabel goes with when that component is attached.
			C<UILabel>(go);
			C<LocalizedUILabel>(go).localizationKey = key;
			return go.GetComponent<UILabel>();
		}
	}

	// Fills null serialized fields of the game's components, as a scene would have them set.
	static class Fill
	{
		/// <summary>
		/// Only component types from the assembly that defines Logic are collected, and only their
		/// fields are walked. Component stops at the first base type from another assembly.
		/// </summary>
		static readonly Assembly Game = typeof(Logic).Assembly;
		/// <summary>
		/// DefaultArray is the length given to a null array of objects or components. ArtArray is
		/// used for art element types and for art lists.
		/// </summary>
		public static int DefaultArray = 3;
		public static int ArtArray = 20;
		// "Type.field" -> array size
		public static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>();
		// "Type.field": fields that hold run-time state, not a scene reference; left null.
		public static readonly HashSet<string> Skip = new HashSet<string> { "NGUIManager.shownScreen", "Portal.slashLoopObject" };
		// One object of a type that fields of that type point at instead of a new blank (managers).
		public static readonly Dictionary<Type, Object> Known = new Dictionary<Type, Object>();

		/// <summary>
		/// Keyed by the exact runtime type, so a later registration of the same type replaces the
		/// earlier one. Make looks up the field's declared type, so a field typed as a base class
		/// does not match a registered subclass.
		/// </summary>
		public static void Register(Object o) { Known[o.GetType()] = o; }

		// Components a game component's object must carry besides it (what its code reads with GetComponent).
		public static readonly Dictionary<Type, Type[]> Needs = new Dictionary<Type, Type[]>
		{
			{ typeof(PortraitRenderer), new[] { typeof(UITexture), typeof(Animation) } },
			{ typeof(InboxBadge), new[] { typeof(UITexture) } },
			{ typeof(CoreUpgrades), new[] { typeof(UITexture) } },
			{ typeof(ChargeReadyNotifier), new[] { typeof(UITexture) } },
			{ typeof(AbilityPulsating), new[] { typeof(UITexture) } },
			{ typeof(UITextureAnimator), new[] { typeof(UITexture) } },
			{ typeof(FBPlayerFace), new[] { typeof(UITexture) } },
			{ typeof(LocalizedUILabel), new[] { typeof(UILabel) } },
			{ typeof(CoinReward), new[] { typeof(UITexture) } },
			{ typeof(ScoreDisplay), new[] { typeof(UIPanel) } },
			{ typeof(SuccessLevelScreenView), new[] { typeof(UIPanel) } },
			{ typeof(CryptoModeDock), new[] { typeof(UIGrid) } },
			{ typeof(FriendScorePanel), new[] { typeof(UIGrid) } },
			{ typeof(NetroliumReward), new[] { typeof(UITexture) } },
			{ typeof(LoadScreenCharacter), new[] { typeof(UITexture) } },
			{ typeof(LevelGoalHint), new[] { typeof(UIAnchor) } },
			{ typeof(MiniMessage), new[] { typeof(UIAnchor) } },
			{ typeof(ChargeCharacter), new[] { typeof(UIButton) } },
			{ typeof(PowerWeapCharacter), new[] { typeof(UIButton) } },
		};

		public static void Tree(GameObject root)
		{
			// Every component is collected before any field is filled. Objects that filling
			// creates are not in this list; Make fills them through its own recursive call.
			foreach (Component c in All(root))
				Component(c, 0);
		}

		static List<Component> All(GameObject root)
		{
			List<Component> list = new List<Component>();
			Collect(root.transform, list);
			return list;
		}

		static void Collect(Transform t, List<Component> list)
		{
			// Null entries are skipped. Each matching component's needed siblings are added during
			// collection, before any of its fields are filled.
			foreach (Component c in t.gameObject.GetComponents<Component>())
				if (c != null && c.GetType().Assembly == Game)
				{
					list.Add(c);
					AddNeeds(c);
				}
			List<Transform> kids = new List<Transform>();
			// The children are copied into a list first, so the recursion walks a fixed snapshot
			// of them.
			foreach (Transform k in t) kids.Add(k);
			foreach (Transform k in kids) Collect(k, list);
		}

		static void AddNeeds(Component c)
		{
			Type[] need;
			// Matches the exact component type only; a subclass of a listed type gets nothing
			// added.
			if (!Needs.TryGetValue(c.GetType(), out need)) return;
			foreach (Type t in need)
				if (c.gameObject.GetComponent(t) == null) c.gameObject.AddComponent(t);
		}

		public static bool Serialized(FieldInfo f)
		{
			// Follows Unity's serialization rule: static, readonly and const fields never count,
			// and [NonSerialized] excludes a field even when it is public.
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (f.IsPublic) return true;
			return f.IsDefined(typeof(SerializeField), false);
		}

		public static void Component(Component c, int depth)
		{
			// Fields are taken from the concrete type and each base type in the game assembly.
			// Each field is filled on its own, so one failing field is logged and the rest still
			// get filled.
			for (Type t = c.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// The Skip key uses the declaring type's name, for example
					// "Portal.slashLoopObject", even when c is a subclass.
					if (!Serialized(f) || Skip.Contains(t.Name + "." + f.Name)) continue;
					try { Field(c, f, depth); }
					catch (Exception e) { System.Console.WriteLine("[host] fill " + t.Name + "." + f.Name + ": " + e.Message); }
				}
			}
		}

		static void Field(Component c, FieldInfo f, int depth)
		{
			// The cases are checked in order and the first that matches returns. A field that
			// already holds a value is left as it is, except for arrays, whose empty slots are
			// still filled.
			Type ft = f.FieldType;
			object val = f.GetValue(c);
			if (ft == typeof(string)) { if (val == null) f.SetValue(c, string.Empty); return; }
			// A linear curve from (0,0) to (1,1), so evaluating it at 0.5 gives 0.5.
			if (ft == typeof(AnimationCurve)) { if (val == null) f.SetValue(c, new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1))); return; }
			if (ft.IsArray)
			{
				Type et = ft.GetElementType();
				// An array of plain data or serializable classes gets an empty array only when it
				// is null. An existing one is not touched.
				if (!Makeable(et)) { if (val == null) f.SetValue(c, Array.CreateInstance(et, 0)); return; }
				Array arr = val as Array;
				if (arr == null)
				{
					int n;
					// The Sizes key uses the concrete component type's name, unlike Skip. When no
					// key matches, a null UITexture[] field gets 3 slots and a null Texture[]
					// field gets 20.
					if (!Sizes.TryGetValue(c.GetType().Name + "." + f.Name, out n))
						n = IsArt(et) ? ArtArray : DefaultArray;
					arr = Array.CreateInstance(et, n);
					f.SetValue(c, arr);
				}
				for (int i = 0; i < arr.Length; i++)
				{
					object cur = arr.GetValue(i);
					// The cast to UnityEngine.Object is needed so that Unity's == reports
					// destroyed objects as null. A plain object comparison only catches true
					// nulls. Slot 2 of "stars" is made under the name "stars_2".
					if (cur == null || (cur is Object && (Object)cur == null))
						arr.SetValue(Make(c, et, f.Name + "_" + i, depth), i);
				}
				return;
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				// An existing list is kept. A new list of a non-art type stays empty.
				if (val != null) return;
				IList list = (IList)Activator.CreateInstance(ft);
				Type et = ft.GetGenericArguments()[0];
				if (IsArt(et))
					for (int i = 0; i < ArtArray; i++) list.Add(Art(et, f.Name + "_" + i));
				f.SetValue(c, list);
				return;
			}
			if (Makeable(ft))
			{
				if (val == null || (val is Object && (Object)val == null))
					f.SetValue(c, Make(c, ft, f.Name, depth));
				return;
			}
			// Only a fresh instance of a [Serializable] class with a parameterless constructor is
			// stored, and only at depth below 3. Its own fields are not filled. Value types are
			// skipped because IsClass is false.
			if (val == null && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null && depth < 3)
				f.SetValue(c, Activator.CreateInstance(ft));
		}

		static bool IsArt(Type t)
		{
			return typeof(Texture).IsAssignableFrom(t) || t == typeof(Material) || t == typeof(Font) || t == typeof(AudioClip);
		}

		static bool Makeable(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || IsArt(t);
		}

		static object Make(Component owner, Type t, string name, int depth)
		{
			// Art is checked first and loaded by name each time, never taken from Known. Next
			// comes a registered manager of exactly this type. Past depth 3 null is returned and
			// the field stays empty.
			if (IsArt(t)) return Art(t, name);
			Object known;
			if (Known.TryGetValue(t, out known) && known != null) return known;
			if (depth > 3) return null;
			// The new object is named after the field and placed under the owner's transform.
			GameObject go = B.N(owner.transform, name);
			if (t == typeof(GameObject)) return go;
			if (t == typeof(Transform)) return go.transform;
			Type ct = t;
			// Three abstract base types are mapped to a concrete type that can be added. Any other
			// abstract type gives null.
			if (t == typeof(Renderer)) ct = typeof(MeshRenderer);
			else if (t == typeof(Collider)) ct = typeof(BoxCollider);
			else if (t == typeof(UITweener)) ct = typeof(TweenAlpha);
			if (ct.IsAbstract) return null;
			Component comp = go.AddComponent(ct);
			// The new component is filled at depth+1. Tracing from Tree at depth 0, components are
			// created at depths 0 through 3, and the Make call at depth 4 returns null, which
			// stops the chain.
			if (comp != null && ct.Assembly == Game) { AddNeeds(comp); Component(comp, depth + 1); }
			return comp;
		}

		public static Object Art(Type t, string name)
		{
			Object o = null;
			// Resources.Load comes first, with any exception swallowed. A Material falls back to a
			// Diffuse material and a Texture or Texture2D to a 2×2 texture. A Font, an AudioClip
			// or another texture subclass can come back null.
			try { o = Resources.Load(name, t); } catch (Exception) { }
			if (o == null && t == typeof(Material)) o = new Material(Shader.Find("Diffuse"));
			if (o == null && (t == typeof(Texture) || t == typeof(Texture2D))) o = new Texture2D(2, 2);
			if (o != null) o.name = name;
			return o;
		}
	}
}
