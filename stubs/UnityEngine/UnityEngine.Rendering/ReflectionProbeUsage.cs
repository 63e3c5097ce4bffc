// Stand-in for Unity's ReflectionProbeUsage: how a renderer takes reflection probes; nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage
    {
        Off,
        BlendProbes,
        BlendProbesAndSkybox,
        Simple
    }
}
