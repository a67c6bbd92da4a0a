// Stand-in for Unity's Time (engine not on this machine). EngineHost.Step advances it by a fixed step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = time = 0f;
            frameCount = 0;
        }
    }
}
