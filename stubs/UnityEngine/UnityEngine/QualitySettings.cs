// Stand-in for Unity's QualitySettings: the quality level's settings, kept as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        /// <summary>The texture size reduction of the quality level (0: full size).</summary>
        public static int masterTextureLimit { get; set; }

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
    }
}
