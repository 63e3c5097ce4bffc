// Stand-in for Unity's Avatar: the rig description an Animator takes from its model; it holds nothing here.
namespace UnityEngine
{
    public class Avatar : Object
    {
    }
}
