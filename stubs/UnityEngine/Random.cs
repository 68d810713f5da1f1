// Stand-in for Unity's UnityEngine.Random: the engine's shared random generator, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Starts the sequence again from the seed.</summary>
        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            // Next() is in [0, int.MaxValue - 1], so the ratio reaches 1.
            float t = (float)(generator.Next() / (double)(int.MaxValue - 1));
            return min + (max - min) * t;
        }

        /// <summary>An int in [min, max), max excluded; min when they are equal.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }
}
