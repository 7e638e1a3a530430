// Stand-in for the Unity engine's animation and particle types (UnityEngine): Animation, Animator,
// ParticleSystem, ParticleEmitter keep their state (playing, clip, parameters, emission) and animate nothing.
// AnimationCurve evaluates its keys (Hermite spline with the keys' tangents), as the game reads curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0 }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public WrapMode preWrapMode, postWrapMode;
		public AnimationCurve() { } // called through reflection: Instantiate's copy (Activator)
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (keys.Length == 1) return keys[0].value;
			Keyframe first = keys[0], last = keys[keys.Length - 1];
			float span = last.time - first.time;
			if (span > 0 && (time < first.time && (preWrapMode == WrapMode.Loop || preWrapMode == WrapMode.PingPong)
				|| time > last.time && (postWrapMode == WrapMode.Loop || postWrapMode == WrapMode.PingPong)))
			{
				WrapMode m = time < first.time ? preWrapMode : postWrapMode;
				time = first.time + (m == WrapMode.Loop ? Mathf.Repeat(time - first.time, span) : Mathf.PingPong(time - first.time, span));
			}
			if (time <= first.time) return first.value;
			if (time >= last.time) return last.value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time;
			if (dt <= 0) return b.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
				+ (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f, time, weight, normalizedTime;
		public bool enabled;
		public WrapMode wrapMode;
		public float length => clip != null ? clip.length : 0f;
	}

	public class Animation : Behaviour, IEnumerable<AnimationState>
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[NonSerialized] string playingName;

		public bool IsPlaying(string name) => playingName == name;
		/// <summary>
		/// Asking for a name that has no state creates an empty state here and returns it; Unity
		/// gives null for an unknown name.
		/// </summary>
		public AnimationState this[string name] => State(name);
		AnimationState State(string name)
		{
			if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name, wrapMode = wrapMode };
			return s;
		}
		public void AddClip(AnimationClip c, string name) => State(name).clip = c;
		public bool Play() => Play(clip != null ? clip.name : "");
		/// <summary>
		/// Play always returns true, even for a name with no clip, and it creates the state if
		/// there is none. Unity returns false when the animation can't be played.
		/// </summary>
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			playingName = animation;
			AnimationState s = State(animation);
			s.enabled = true; s.time = 0; s.normalizedTime = 0;
			return true;
		}
		public void Stop() { playingName = null; foreach (var s in states.Values) s.enabled = false; }
		public void Stop(string name) { if (playingName == name) playingName = null; State(name).enabled = false; }
		public void Rewind() { foreach (var s in states.Values) s.time = 0; }
		public IEnumerator<AnimationState> GetEnumerator() => states.Values.ToList().GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		internal override void EngineAwake() { if (playAutomatically && clip != null) Play(); }
	}

	public class Animator : Behaviour
	{
		public bool isPlayingBack { get; private set; }
		public void StartPlayback() => isPlayingBack = true;
		public void StopPlayback() => isPlayingBack = false;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f, startSpeed = 5f;
		public Color startColor = Color.white;
		public bool loop = true, playOnAwake = true;
		[NonSerialized] bool playing, paused;
		[NonSerialized] int count;

		IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		public void Play(bool withChildren = true) { foreach (var p in Tree(withChildren)) { p.playing = true; p.paused = false; } }
		public void Stop(bool withChildren = true) { foreach (var p in Tree(withChildren)) { p.playing = false; p.paused = false; } }
		public void Clear(bool withChildren = true) { foreach (var p in Tree(withChildren)) p.count = 0; }
		internal override void EngineAwake() { if (playOnAwake) playing = true; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission = 50f;
		[NonSerialized] int count;
		public void Emit() => count += (int)minEmission;
	}
}
