// Stand-in for Unity's Random (engine not on this machine).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // Host/tests may seed it for repeatable runs.
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }
}
