// Stand-in for Unity's AudioMixerGroup: a named mixer channel an AudioSource can send to; nothing is mixed.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
