// Stand-in for Unity's AudioSource: a sound player component; it plays nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
    }
}
