// Stand-in for the Unity engine's GameObject (UnityEngine): a named node with a Transform and components,
// active flag (activeSelf / activeInHierarchy), layer, tag, component look-up, messages, and the scene-wide
// Find / FindWithTag look-ups (active objects only).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> comps = new List<Component>();
		[NonSerialized] internal bool activeFlag = true, isAsset, dontDestroy;
		[NonSerialized] public int layer;
		[NonSerialized] string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.buildingAsset > 0;
			if (!isAsset) Engine.objects.Add(this);
			AttachNew(typeof(Transform), false);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => (Transform)comps[0];
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is taken as a tag here, and null becomes "Untagged". Unity reports an error
		/// when the tag is not defined in its tag list.
		/// </summary>
		public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
		public bool CompareTag(string t) => tagName == t;
		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => !isAsset && !destroyed && TreeActive;
		internal bool TreeActive
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT) if (!t.gameObject.activeFlag) return false;
				return true;
			}
		}
		// look-ups on prefab assets treat them as if they were in a scene
		internal bool QueryActive => isAsset ? TreeActive : activeInHierarchy;

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			if (!isAsset) Engine.RefreshTree(this);
		}

		internal void Collect(List<GameObject> list, bool includeInactive)
		{
			if (!includeInactive && !QueryActive) return;
			list.Add(this);
			foreach (Transform c in transform.children.ToArray()) c.gameObject.Collect(list, includeInactive);
		}

		internal Component AttachNew(Type t, bool refresh)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			if (refresh && !isAsset) Engine.Refresh(c);
			return c;
		}

		public Component AddComponent(Type t)
		{
			if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + t);
				return null;
			}
			if (t == typeof(Transform)) return transform;
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			return AttachNew(t, true);
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal IEnumerable<Component> Live => comps.Where(c => !c.destroyed);
		public Component GetComponent(Type t) => t == null ? null : Live.FirstOrDefault(t.IsInstanceOfType);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component[] GetComponents(Type t) => Live.Where(t.IsInstanceOfType).ToArray();
		public T[] GetComponents<T>() => Live.OfType<T>().ToArray();

		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
		{
			var all = new List<GameObject>();
			Collect(all, includeInactive);
			return all.SelectMany(g => g.Live).Where(t.IsInstanceOfType).ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public Component GetComponentInChildren(Type t, bool includeInactive = false) => GetComponentsInChildren(t, includeInactive).FirstOrDefault();
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public Component GetComponentInParent(Type t)
		{
			for (Transform x = transform; x != null; x = x.parentT)
				if (x.gameObject.QueryActive && x.gameObject.GetComponent(t) is Component c) return c;
			return null;
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) =>
			Engine.SendTo(new[] { this }, methodName, value, options);

		// Unity 4 shortcut properties
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Animation animation => GetComponent<Animation>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject g in Engine.objects.ToArray())
			{
				if (!Alive(g) || g.name != parts[0] || (name[0] == '/' || parts.Length > 1) && g.transform.parentT != null) continue;
				if (parts.Length == 1)
				{
					if (g.activeInHierarchy) return g;
					continue;
				}
				Transform t = g.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			if (parts.Length > 1 && name[0] != '/')
				foreach (GameObject g in Engine.objects.ToArray())
				{
					if (!Alive(g) || g.name != parts[0]) continue;
					Transform t = g.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
