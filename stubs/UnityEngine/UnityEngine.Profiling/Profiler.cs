// Stand-in for Unity's Profiler: samples are marked and nothing is measured.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) { }

        public static void EndSample() { }
    }
}
