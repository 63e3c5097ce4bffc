// Stand-in for Unity's AudioMixerUpdateMode: which clock a mixer's snapshot transitions follow.
namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode
    {
        Normal = 0,
        UnscaledTime = 1
    }
}
