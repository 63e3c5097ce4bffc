// Stand-in for Unity's AudioMixerSnapshot asset: named only; nothing is mixed.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object { }
}
