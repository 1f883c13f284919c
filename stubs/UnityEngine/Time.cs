// Stand-in for UnityEngine.Time (Unity engine): a simulated clock of fixed 1/60 s frames times timeScale.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;
        internal static double sTime, sUnscaledTime, sFixedTime, sLevelLoadTime;
        internal static float sDelta, sUnscaledDelta;
        internal static int sFrame;
        internal static bool sInFixed;
        static float sTimeScale = 1f;

        static Time()
        {
            Mathf.sDeltaTimeProvider = () => deltaTime;
        }

        public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDelta; } }

        public static float unscaledDeltaTime { get { return sUnscaledDelta; } }

        public static float time { get { return (float)(sInFixed ? sFixedTime : sTime); } }

        public static float unscaledTime { get { return (float)sUnscaledTime; } }

        /// <summary>
        /// realtimeSinceStartup follows the simulated unscaled clock here, unlike Unity, which
        /// reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)sUnscaledTime; } }

        public static float fixedDeltaTime { get; set; } = FrameStep;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float timeSinceLevelLoad { get { return time - (float)sLevelLoadTime; } }

        public static int frameCount { get { return sFrame; } }

        public static float timeScale
        {
            get { return sTimeScale; }
            set
            {
                if (value < 0f || value > 100f)
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                sTimeScale = value;
            }
        }

        internal static void BeginFrame()
        {
            sFrame++;
            sUnscaledDelta = FrameStep;
            sUnscaledTime += FrameStep;
            sDelta = Math.Min(FrameStep, maximumDeltaTime) * sTimeScale;
            sTime += sDelta;
        }

        internal static void Reset()
        {
            sTime = sUnscaledTime = sFixedTime = sLevelLoadTime = 0;
            sDelta = sUnscaledDelta = 0f;
            sFrame = 0;
            sInFixed = false;
            sTimeScale = 1f;
            fixedDeltaTime = FrameStep;
            maximumDeltaTime = 1f / 3f;
            Mathf.sDeltaTimeProvider = () => deltaTime;
        }
    }
}
