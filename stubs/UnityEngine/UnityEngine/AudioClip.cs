// Stand-in for Unity's AudioClip: a sound asset's length; it holds no samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }
}
