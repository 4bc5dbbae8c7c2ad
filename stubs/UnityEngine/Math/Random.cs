// Stand-in for the Unity engine's Random: the game's shared random source, drawn from one
// System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random source = new System.Random();

        /// <summary>Starts the source again, from the seed when one is given (see EngineHost.RandomSeed).</summary>
        internal static void Seed(int? seed) => source = seed.HasValue ? new System.Random(seed.Value) : new System.Random();

        /// <summary>
        /// Whole number from min up to but not including max; min itself when the two are equal.
        /// With max below min the range runs the other way, from max (excluded) to min (included).
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? source.Next(min, max) : source.Next(max + 1, min + 1);
        }

        /// <summary>
        /// Float between min and max, both ends included.
        /// </summary>
        public static float Range(float min, float max)
        {
            const int steps = 1 << 24;
            float t = source.Next(steps + 1) / (float)steps;
            return min + (max - min) * t;
        }
    }
}
