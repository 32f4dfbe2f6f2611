// Stand-in for UnityEngine.Time, advanced by EngineHost.Frame.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		internal static float levelLoadTime;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static int frameCount { get; internal set; }
		public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * scale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void Reset()
		{
			scale = 1f; levelLoadTime = 0; deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0;
		}
	}
}
