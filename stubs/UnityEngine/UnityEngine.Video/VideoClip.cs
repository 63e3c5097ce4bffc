// Stand-in for Unity's VideoClip: a video asset's size, frames and audio tracks; it holds no pictures. A scene
// or a test makes one with the stand-in's constructor.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        readonly ushort[] audioChannelCounts;
        readonly string[] audioLanguages;

        public VideoClip(uint width, uint height, ulong frameCount, double frameRate, ushort[] audioChannelCounts = null, string[] audioLanguages = null)
        {
            this.width = width;
            this.height = height;
            this.frameCount = frameCount;
            this.frameRate = frameRate;
            this.audioChannelCounts = audioChannelCounts ?? new ushort[0];
            this.audioLanguages = audioLanguages ?? new string[0];
        }

        public uint width { get; private set; }
        public uint height { get; private set; }
        public ulong frameCount { get; private set; }
        public double frameRate { get; private set; }
        public double length { get { return frameRate > 0 ? frameCount / frameRate : 0; } }
        public ushort audioTrackCount { get { return (ushort)audioChannelCounts.Length; } }

        public ushort GetAudioChannelCount(ushort audioTrackIdx)
        {
            return audioTrackIdx < audioChannelCounts.Length ? audioChannelCounts[audioTrackIdx] : (ushort)0;
        }

        public string GetAudioLanguage(ushort audioTrackIdx)
        {
            return audioTrackIdx < audioLanguages.Length ? audioLanguages[audioTrackIdx] : string.Empty;
        }
    }
}
