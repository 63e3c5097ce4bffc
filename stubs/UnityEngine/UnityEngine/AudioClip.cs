// Stand-in for Unity's AudioClip: a sound asset's length and format; it holds no samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, int samples, int channels, int frequency)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }
    }
}
