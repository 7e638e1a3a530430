// Stand-in for the Unity engine's Component and Behaviour (UnityEngine): a part of a GameObject, forwarding
// look-ups and messages to its object; Behaviour adds the enabled flag (OnEnable/OnDisable on change).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		internal override string GetName() => go != null ? go.name : base.GetName();
		internal override void SetName(string n) { if (go != null) go.name = n; else base.SetName(n); }
		public bool CompareTag(string t) => go.CompareTag(t);
		// engine components (audio, particles...) do their "on awake" work here when the object first becomes active
		internal virtual void EngineAwake() { }

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);

		// Unity 4 shortcut properties
		public Renderer renderer => go.renderer;
		public Camera camera => go.camera;
		public AudioSource audio => go.audio;
		public Collider collider => go.collider;
		public Rigidbody rigidbody => go.rigidbody;
		public Animation animation => go.animation;
		public ParticleSystem particleSystem => go.particleSystem;
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; if (go != null && !go.isAsset) Engine.Refresh(this); }
		}
	}
}
