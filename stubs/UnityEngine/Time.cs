// Stand-in for the Unity engine (not Unity's code): Time, advanced by the host loop in fixed steps.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_FixedTime;
		internal static double s_LevelLoadTime;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static bool s_InFixedStep;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		// game time in seconds (scaled); inside FixedUpdate the fixed-step time, as in Unity
		public static float time
		{
			get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
		}

		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = Math.Max(value, 0.0001f); }
		}

		public static float maximumDeltaTime = 1f / 3f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f || float.IsNaN(value))
					throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100.");
				s_TimeScale = Math.Min(value, 100f);
			}
		}

		// unscaled seconds since the start; the host's frames make it advance deterministically
		public static float realtimeSinceStartup
		{
			get { return (float)s_UnscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(s_Time - s_LevelLoadTime); }
		}

		public static int frameCount { get; internal set; }

		internal static void Advance(float unscaledStep)
		{
			s_UnscaledDeltaTime = unscaledStep;
			s_UnscaledTime += unscaledStep;
			// as in Unity, a frame advances the game time by maximumDeltaTime at most (the fixed steps catch up by as much)
			s_DeltaTime = Math.Min(unscaledStep * s_TimeScale, maximumDeltaTime);
			s_Time += s_DeltaTime;
		}

		internal static void ResetAll()
		{
			s_Time = 0;
			s_UnscaledTime = 0;
			s_FixedTime = 0;
			s_LevelLoadTime = 0;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_InFixedStep = false;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			frameCount = 0;
		}
	}
}
