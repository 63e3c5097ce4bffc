// Stand-in for Unity's UnityEventBase: the common base of the UnityEvent classes, by which code holds any of them.
namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
    }
}
