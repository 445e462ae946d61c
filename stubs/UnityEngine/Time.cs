// Stand-in for Unity's UnityEngine.Time (advanced by PlayerHost each frame).
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		internal static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)PlayerHost.Clock(); } }
		public static float timeSinceLevelLoad { get { return time - PlayerHost.levelLoadTime; } }

		internal static void Advance(float unscaled)
		{
			frameCount++;
			unscaledDeltaTime = unscaled;
			// Not capped here, unlike Unity, which limits deltaTime to Time.maximumDeltaTime.
			deltaTime = unscaled * timeScale;
			time += deltaTime;
		}

		internal static void ResetClock()
		{
			deltaTime = unscaledDeltaTime = time = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
