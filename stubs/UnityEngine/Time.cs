// Stand-in for the Unity engine's Time (UnityEngine): simulated time advanced by the host's fixed frame step
// (EngineHost.FrameTime), scaled by timeScale; realtimeSinceStartup is the unscaled simulated time.
namespace UnityEngine
{
	public static class Time
	{
		static float dt = 1f / 30f, udt = 1f / 30f, scale = 1f;
		internal static float levelStart;
		internal static bool inFixed;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime => inFixed ? fixedDeltaTime : dt;
		public static float smoothDeltaTime => dt;
		public static float unscaledDeltaTime => udt;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad => time - levelStart;
		public static int frameCount { get; private set; }
		public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }

		internal static void BeginFrame(float step) { udt = step; dt = step * scale; }
		internal static void EndFrame() { time += dt; unscaledTime += udt; frameCount++; }
	}
}
