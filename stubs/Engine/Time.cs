// Stand-in for UnityEngine.Time, advanced by EngineHost.Frame.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }

		internal static void Advance(float dt)
		{
			frameCount++;
			// deltaTime here is the raw step times the scale, with no upper bound. Unity caps it
			// at Time.maximumDeltaTime.
			deltaTime = dt * scale;
			time += deltaTime;
			unscaledTime += dt;
		}
		internal static void Reset()
		{
			scale = 1f; deltaTime = time = unscaledTime = 0; frameCount = 0;
		}
	}
}
