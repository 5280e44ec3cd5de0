// Stand-in for the game engine's Time (UnityEngine): a fixed step per frame (EngineHost.FixedStep),
// scaled by timeScale; no wall clock.
namespace UnityEngine
{
	public static class Time
	{
		private static float scale = 1f;
		// Sums kept in double so long runs do not drift.
		private static double gameTime;
		private static double realTime;

		public static float deltaTime { get; private set; }
		// With a fixed step this equals deltaTime.
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get { return (float)gameTime; } }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static float maximumDeltaTime { get; } = 1f / 3f;
		// FixedUpdate runs once per this much game time.
		public static float fixedDeltaTime { get; } = 0.02f;

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			unscaledDeltaTime = EngineHost.FixedStep;
			deltaTime = System.Math.Min(EngineHost.FixedStep, maximumDeltaTime) * scale;
			gameTime += deltaTime;
			realTime += EngineHost.FixedStep;
		}

		internal static void Reset()
		{
			scale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			gameTime = 0.0;
			realTime = 0.0;
		}
	}
}
