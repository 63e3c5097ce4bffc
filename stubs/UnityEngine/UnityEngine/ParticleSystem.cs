// Stand-in for Unity's ParticleSystem: keeps whether it was told to play; no particles are emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }
}
