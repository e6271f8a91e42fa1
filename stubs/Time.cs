// Stand-in for UnityEngine's Time (a virtual clock: 60 frames a second; see README).
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameSeconds = 1.0 / 60;

		internal static int frameCount;
		static double frameTime;
		static double fixedTime;
		static double unscaled;
		static float frameDelta;
		static bool inFixedStep;

		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		// Inside FixedUpdate these give the fixed step's values, like Unity.
		public static float time
		{
			get { return (float)(inFixedStep ? fixedTime : frameTime); }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : frameDelta; }
		}

		public static float unscaledTime
		{
			get { return (float)unscaled; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)unscaled; }
		}

		internal static void BeginFrame()
		{
			frameCount++;
			unscaled += FrameSeconds;
			frameDelta = Math.Min((float)FrameSeconds, maximumDeltaTime) * timeScale;
			frameTime += frameDelta;
		}

		// Starts the next fixed step if the scaled clock has reached it.
		internal static bool BeginFixedStep()
		{
			if (fixedTime + fixedDeltaTime > frameTime + 1e-6) return false;
			fixedTime += fixedDeltaTime;
			inFixedStep = true;
			return true;
		}

		internal static void EndFixedStep()
		{
			inFixedStep = false;
		}
	}
}
