// Stand-in for UnityEngine.Time (plain .NET): game and real time advance only through EngineLoop.Step.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_Realtime, s_FixedTime, s_LevelLoad;
        internal static float s_Delta, s_UnscaledDelta, s_Smooth;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        public static float smoothDeltaTime { get { return s_Smooth; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoad); } }
        public static int frameCount { get { return s_FrameCount; } }
        /// <summary>
        /// Ignored by this stub's time step; in Unity a nonzero value makes each frame advance
        /// 1/captureFramerate seconds regardless of real time.
        /// </summary>
        public static int captureFramerate { get; set; }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { if (value < 0f) throw new ArgumentException("Time.timeScale can't be negative"); s_TimeScale = value; }
        }

        internal static void BeginFrame(float unscaledDelta)
        {
            if (unscaledDelta < 0f) unscaledDelta = 0f;
            s_UnscaledDelta = unscaledDelta;
            s_Unscaled += unscaledDelta;
            s_Realtime += unscaledDelta;
            s_Delta = Math.Min(unscaledDelta, maximumDeltaTime) * s_TimeScale;
            s_Time += s_Delta;
            s_Smooth = s_FrameCount == 0 ? s_Delta : s_Smooth + (s_Delta - s_Smooth) * 0.2f;
        }
        internal static void MarkLevelLoaded() { s_LevelLoad = s_Time; }
        internal static void ResetAll()
        {
            s_Time = s_Unscaled = s_Realtime = s_FixedTime = s_LevelLoad = 0;
            s_Delta = s_UnscaledDelta = s_Smooth = 0f;
            s_FrameCount = 0; s_InFixed = false; s_TimeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
