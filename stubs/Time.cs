// Stand-in for UnityEngine.Time (engine): game and real time as simulated by Engine's player loop.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static double gameTime;
		internal static double realTime;
		static float scale = 1f;

		public static float time { get { return (float)gameTime; } }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		static Time()
		{
			fixedDeltaTime = 0.02f;
		}

		internal static void Clear()
		{
			gameTime = 0.0;
			realTime = 0.0;
			scale = 1f;
			deltaTime = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}

		// One frame of dt real seconds: scaled game time moves by dt * timeScale.
		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * scale;
			gameTime += deltaTime;
			realTime += dt;
		}
	}
}
