// Stand-in for Unity's AudioClip: sound as sample data (channels interleaved) at a frequency; nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data;

        AudioClip(string name, int lengthSamples, int channels, int frequency)
        {
            this.name = name;
            this.channels = channels;
            this.frequency = frequency;
            data = new float[lengthSamples * channels];
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, lengthSamples, channels, frequency);
        }

        public int channels { get; }
        public int frequency { get; }
        public int samples { get { return data.Length / channels; } }
        public float length { get { return (float)samples / frequency; } }

        /// <summary>Writes the samples from sample offsetSamples on; what runs past the clip's end is dropped.</summary>
        public bool SetData(float[] source, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(source, 0, data, start, Math.Max(0, Math.Min(source.Length, data.Length - start)));
            return true;
        }

        /// <summary>Reads data.Length values from sample offsetSamples on; past the clip's end they are silence.</summary>
        public bool GetData(float[] target, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int count = Math.Max(0, Math.Min(target.Length, data.Length - start));
            Array.Copy(data, start, target, 0, count);
            Array.Clear(target, count, target.Length - count);
            return true;
        }
    }
}
