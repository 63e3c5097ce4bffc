// Stand-in for Unity's AnimationClip: a clip of a length in seconds; it holds no curves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { }

        /// <summary>Stand-in only: a clip of the given name and length, as an imported clip is.</summary>
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }

        public float length { get; private set; }
    }
}
