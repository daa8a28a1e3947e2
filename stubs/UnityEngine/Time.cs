// Stand-in for the Unity engine's Time: a fixed 1/60 s step per frame, advanced by EngineLoop.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;

        private static float scale = 1f;

        public static float deltaTime { get; private set; } = Step;
        public static float unscaledDeltaTime { get; private set; } = Step;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances by the fixed step each frame here, unlike Unity, where it follows the wall
        /// clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Step;
            deltaTime = Step * scale;
            time += deltaTime;
            unscaledTime += Step;
            realtimeSinceStartup += Step;
        }

        internal static void Reset()
        {
            scale = 1f;
            deltaTime = Step;
            unscaledDeltaTime = Step;
            time = 0f;
            unscaledTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
