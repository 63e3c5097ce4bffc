// Stand-in for Unity's LightProbeUsage: how a renderer takes light probes; nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum LightProbeUsage
    {
        Off,
        BlendProbes,
        UseProxyVolume,
        CustomProvided
    }
}
