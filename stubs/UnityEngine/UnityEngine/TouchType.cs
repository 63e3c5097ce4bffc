// Stand-in for Unity's TouchType: what made a touch.
namespace UnityEngine
{
    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2
    }
}
