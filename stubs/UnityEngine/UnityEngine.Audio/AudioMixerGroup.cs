// Stand-in for Unity's AudioMixerGroup: a named mixer channel an AudioSource can send to; nothing is mixed.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>Stand-in only: the group's path from the mixer's master group.</summary>
        internal string path { get; }

        public AudioMixer audioMixer { get; }
    }
}
