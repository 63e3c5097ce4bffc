// Stand-in for Unity's ParticleSystem: a particle effect that can be told to play and stop; no particles are emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }
}
