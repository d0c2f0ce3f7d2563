// Stand-in for the Unity engine: Time, a fixed step of 1/60 s a frame, scaled by timeScale.
namespace UnityEngine {
	public class Time {
		internal const float Step = 1f / 60f;
		internal static double timeD;
		static double realTime;
		static float scale = 1f;

		public static float deltaTime { get; internal set; } = Step;
		/// <summary>
		/// Settable, but Advance never reads it, while in Unity it sets the physics step.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = Step;
		public static int frameCount { get; private set; }

		public static float time {
			get { return (float)timeD; }
		}

		public static float realtimeSinceStartup {
			get { return (float)realTime; }
		}

		public static float timeScale {
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance() {
			frameCount++;
			deltaTime = Step * scale;
			timeD += deltaTime;
			realTime += Step;
		}

		internal static void Reset() {
			timeD = 0;
			realTime = 0;
			scale = 1f;
			deltaTime = Step;
			fixedDeltaTime = Step;
			frameCount = 0;
		}
	}
}
