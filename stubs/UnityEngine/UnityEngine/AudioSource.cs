// Stand-in for Unity's AudioSource: a component that would play sound; the stand-in plays none.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
    }
}
