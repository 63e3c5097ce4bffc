// Stand-in for Unity's AudioSource: keeps its clip and settings and plays its clip silently in game time; isPlaying
// and timeSamples follow the clock from Play until the clip's end (or Stop), looping if set. Pause holds the playback
// position (time) until UnPause; a clip played to its end stays at its end until played again or stopped. PlayDelayed
// starts after its delay; a clip played once over the source (PlayOneShot) keeps it playing for the clip's length.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;
        bool paused;
        float pausedAt;
        float oneShotEnd = -1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            playing = clip != null;
            paused = false;
            startTime = Time.time;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            startTime = Time.time + delay;
        }

        /// <summary>Plays the clip once over what the source plays; the source's clip stays.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
        }

        public void Stop() { playing = false; paused = false; oneShotEnd = -1f; }

        float Played { get { return Time.time - startTime; } }

        public bool isPlaying { get { return (playing && !paused && clip != null && Played >= 0f && (loop || Played < clip.length)) || Time.time < oneShotEnd; } }

        /// <summary>The sample now playing.</summary>
        public int timeSamples { get { return isPlaying ? (int)(Played * clip.frequency) % clip.samples : 0; } }

        public bool playOnAwake { get; set; } = true;

        /// <summary>The playback position in seconds; 0 when stopped.</summary>
        public float time
        {
            get
            {
                if (!playing || clip == null) return 0f;
                float played = paused ? pausedAt : Played;
                return loop ? played % clip.length : Mathf.Min(played, clip.length);
            }
            set
            {
                if (paused) pausedAt = value;
                else startTime = Time.time - value;
            }
        }

        public void Pause()
        {
            if (!isPlaying) return;
            pausedAt = Played;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startTime = Time.time - pausedAt;
        }
    }
}
