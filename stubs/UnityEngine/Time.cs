// Stand-in for the Unity engine's Time (the engine is not on this machine): the clock of the frame loop.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Follows the frame clock here, so it stands still within a frame, unlike Unity, which
		/// reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - _LevelStart; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; private set; }

		static float _LevelStart;

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = _LevelStart = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded() { _LevelStart = time; }
	}
}
