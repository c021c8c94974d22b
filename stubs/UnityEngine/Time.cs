// Stand-in for the Unity engine (UnityEngine): game time, advanced by the frame loop (UnityEngine.StandIn.Engine).
namespace UnityEngine
{
	public sealed class Time
	{
		static float s_time;
		static float s_deltaTime;
		static float s_timeScale = 1f;
		static float s_realtime;
		static int s_frameCount;
		internal static bool s_inFixedUpdate;

		/// <summary>Scaled seconds since the start.</summary>
		public static float time { get { return s_time; } }

		/// <summary>Scaled seconds of the last frame (the fixed step inside FixedUpdate).</summary>
		public static float deltaTime { get { return s_inFixedUpdate ? fixedDeltaTime : s_deltaTime; } }

		internal static float fixedDeltaTime { get { return 0.02f; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value; }
		}

		/// <summary>Unscaled seconds since the start (the sum of the frames' times).</summary>
		public static float realtimeSinceStartup { get { return s_realtime; } }

		internal static int frameCount { get { return s_frameCount; } }

		internal static void BeginFrame(float realDeltaTime)
		{
			s_frameCount++;
			s_realtime += realDeltaTime;
			s_deltaTime = realDeltaTime * s_timeScale;
			s_time += s_deltaTime;
		}

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			s_timeScale = 1f;
			s_realtime = 0f;
			s_frameCount = 0;
			s_inFixedUpdate = false;
		}
	}
}
