// Stand-in for Unity's AudioMixer asset: named only; nothing is mixed.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
