// Stand-in for Unity's Random: pseudo-random numbers from one shared generator.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value { get { return generator.Next(0, 16777217) / 16777216f; } }

        /// <summary>A number from min (included) to max (excluded).</summary>
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive); }

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }
    }
}
