// Stand-in for Unity's ParticleSystem: a particle effect that plays, pauses and stops in game time; no particles are
// emitted. A system set to play on awake plays when its object awakes; one that doesn't loop stops playing once its
// duration has passed.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float duration = 5f;
        bool loop = true;
        bool playOnAwake = true;
        bool playing;
        bool paused;
        float startTime;
        float pausedAt;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
            public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying { get { return playing && !paused && (loop || Time.time - startTime < duration); } }
        public bool isPaused { get { return paused; } }

        void Awake()
        {
            if (playOnAwake) Play();
        }

        /// <summary>
        /// Only this system plays. Unity's Play also plays the particle systems of its children by
        /// default.
        /// </summary>
        public void Play()
        {
            if (paused) startTime = Time.time - pausedAt;
            else if (!isPlaying) startTime = Time.time;
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            pausedAt = Time.time - startTime;
            paused = true;
        }

        public void Stop() { playing = false; paused = false; }
    }
}
