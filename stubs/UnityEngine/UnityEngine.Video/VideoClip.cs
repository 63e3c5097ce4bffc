// Stand-in for Unity's VideoClip: a video asset known by its frame count and frame rate (read from its asset's
// m_FrameCount and m_FrameRate fields); it holds no pictures.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
#pragma warning disable CS0649 // set from the asset's fields
        [SerializeField] ulong m_FrameCount;
        [SerializeField] double m_FrameRate;
#pragma warning restore CS0649

        public ulong frameCount { get { return m_FrameCount; } }
        public double frameRate { get { return m_FrameRate; } }
        public double length { get { return m_FrameRate > 0 ? m_FrameCount / m_FrameRate : 0; } }
    }
}
