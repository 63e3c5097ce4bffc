// Stand-in for Unity's AudioSource: keeps its clip and settings and plays its clip silently in game time; isPlaying
// and timeSamples follow the clock from Play until the clip's end (or Stop), looping if set.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        float Played { get { return Time.time - startTime; } }

        public bool isPlaying { get { return playing && clip != null && (loop || Played < clip.length); } }

        /// <summary>The sample now playing.</summary>
        public int timeSamples { get { return isPlaying ? (int)(Played * clip.frequency) % clip.samples : 0; } }
    }
}
