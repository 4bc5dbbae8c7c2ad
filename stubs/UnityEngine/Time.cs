// Stand-in for the Unity engine's Time: a clock that EngineHost.Frame advances (scaled time stops at
// timeScale 0; inside a fixed step time and deltaTime are the fixed-step values, as in Unity).
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow, fixedNow, levelStart;
        internal static bool inFixed;
        private static float delta, unscaledDelta;

        internal static double timeAsDouble => inFixed ? fixedNow : now;

        public static float time => (float)timeAsDouble;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float unscaledTime => (float)unscaledNow;
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static float timeSinceLevelLoad => (float)(now - levelStart);
        internal static int frameCount { get; private set; }
        /// <summary>
        /// Any value is taken here, while Unity keeps timeScale between 0 and 100.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void BeginFrame(float dt)
        {
            unscaledDelta = dt;
            // dt is not capped here, while Unity limits deltaTime to Time.maximumDeltaTime.
            delta = dt * timeScale;
            now += delta;
            unscaledNow += dt;
            frameCount++;
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedNow + fixedDeltaTime > now + 1e-9)
                return false;
            fixedNow += fixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            now = unscaledNow = fixedNow = levelStart = 0;
            delta = unscaledDelta = 0f;
            inFixed = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
