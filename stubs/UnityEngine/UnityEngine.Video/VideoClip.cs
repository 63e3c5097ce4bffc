// Stand-in for Unity's VideoClip: a video asset's size, frames and audio tracks; it holds no pictures. A scene
// or a test makes one with the stand-in's constructor; Resources loads one from a stand-in video file.
using System.IO;
using System.Text.Json;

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

        /// <summary>Stand-in only: the clip of a stand-in video file, JSON of its width, height, frameCount and frameRate.</summary>
        internal static VideoClip Read(string file)
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement clip = document.RootElement;
                return new VideoClip(clip.GetProperty("width").GetUInt32(), clip.GetProperty("height").GetUInt32(), clip.GetProperty("frameCount").GetUInt64(), clip.GetProperty("frameRate").GetDouble());
            }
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
