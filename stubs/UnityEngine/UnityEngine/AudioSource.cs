// Stand-in for Unity's AudioSource: keeps its clip and settings and plays in game time (isPlaying until the clip's
// length has passed); no sound is output.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying { get { return playing && clip != null && Time.time - startedAt < clip.length; } }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop() { playing = false; }
    }
}
