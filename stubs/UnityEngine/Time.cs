// Stand-in for Unity's engine (UnityEngine.Time), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>
    /// The clock of the frame loop (EngineLoop sets it). All of it is simulated: realtimeSinceStartup
    /// is the unscaled time the loop has been stepped by, not the wall clock.
    /// </summary>
    public static class Time
    {
        private static float scale = 1f;
        private static float fixedStep = 0.02f;

        /// <summary>Seconds of the current frame, scaled by timeScale (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }

        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = value > 0.0001f ? value : 0.0001f; }
        }

        internal static void Reset()
        {
            scale = 1f;
            fixedStep = 0.02f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
