// Stand-in for Unity's ParticleSystem: a particle effect that can be told to play; no particles are emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play() { }
    }
}
