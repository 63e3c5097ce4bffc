// Stand-in for Unity's AudioMixerSnapshot asset: a named set of values of its mixer's exposed parameters; nothing is
// mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        internal readonly Dictionary<string, float> values;

        internal AudioMixerSnapshot(AudioMixer mixer, string name, Dictionary<string, float> values)
        {
            audioMixer = mixer;
            this.name = name;
            this.values = values;
        }

        public AudioMixer audioMixer { get; }

        public void TransitionTo(float timeToReach) { audioMixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach); }
    }
}
