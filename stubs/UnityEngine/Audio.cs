// Stand-in for the Unity engine's audio (UnityEngine): AudioSource keeps its state (clip, volume, pitch, loop,
// playing, time) and plays nothing; each Play* raises EngineHost.SoundPlayed, the code's Stop of a playing source
// SoundStopped. A non-looping source stops once its clip's length has passed (placeholder clips have length 0).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 2;
		/// <summary>
		/// The stream flag is ignored and no sample data is kept, unlike Unity.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0, channels = channels, frequency = frequency };
	}

	public class AudioListener : Behaviour
	{
	}

	public static class AudioSettings
	{
		/// <summary>
		/// Here the DSP clock is the unscaled game time, moving by whole frames; Unity's is the
		/// audio system's own clock, driven by the samples it has processed.
		/// </summary>
		public static double dspTime => Time.unscaledTime;
	}

	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> playing = new List<AudioSource>();
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;
		[NonSerialized] bool isPlay, paused;
		[NonSerialized] float t, delay;

		public bool isPlaying => isPlay && !paused;
		public float time { get => t; set => t = Math.Max(0, value); }
		public int timeSamples { get => clip != null ? (int)(t * clip.frequency) : 0; set => t = clip != null ? (float)value / clip.frequency : 0; }

		internal override void EngineAwake() { if (playOnAwake && clip != null && enabled) Play(); }

		void Begin(float wait)
		{
			isPlay = true; paused = false; delay = wait;
			if (wait <= 0) t = 0;
			if (!playing.Contains(this)) playing.Add(this);
			EngineHost.RaiseSound(this, clip);
		}
		public void Play() => Begin(0);
		public void PlayScheduled(double dspTime) => Begin((float)(dspTime - AudioSettings.dspTime));
		public void Stop() { if (isPlay) EngineHost.RaiseStop(this); End(); }
		void End() { isPlay = false; paused = false; t = 0; playing.Remove(this); }

		internal static void Tick(float dt)
		{
			foreach (AudioSource s in playing.ToArray())
			{
				if (!Alive(s) || !s.isPlay) { playing.Remove(s); continue; }
				if (s.paused) continue;
				if (s.delay > 0) { s.delay -= dt; continue; }
				s.t += dt * Math.Abs(s.pitch);
				float len = s.clip != null ? s.clip.length : 0f;
				if (s.t >= len)
				{
					if (s.loop && len > 0) s.t %= len;
					else if (!s.loop) s.End();
				}
			}
		}
	}
}
