// Stand-in for Unity's Random: pseudo-random numbers from one shared generator.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value { get { return (float)(generator.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)); } }
    }
}
