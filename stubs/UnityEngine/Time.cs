// Stand-in for Unity 4's UnityEngine.Time: a simulated clock advanced by EngineHost.Frame, so runs
// repeat exactly; realtimeSinceStartup is the unscaled simulated clock.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time, s_FixedTime, s_RealTime;
		static float s_DeltaTime;
		static bool s_InFixedStep;

		public static float fixedDeltaTime = 0.02f;

		public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_RealTime; } }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float frameLength)
		{
			frameCount++;
			s_RealTime += frameLength;
			s_DeltaTime = frameLength;
			s_Time += s_DeltaTime;
		}

		/// <summary>True while a fixed step is due; Time then reads the fixed clock until EndFixedStep.</summary>
		internal static bool BeginFixedStep()
		{
			if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time + 1E-6)
				return false;
			s_FixedTime += fixedDeltaTime;
			s_InFixedStep = true;
			return true;
		}

		internal static void EndFixedStep() { s_InFixedStep = false; }

		internal static void Reset()
		{
			s_Time = s_FixedTime = s_RealTime = 0;
			s_DeltaTime = 0f;
			s_InFixedStep = false;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
