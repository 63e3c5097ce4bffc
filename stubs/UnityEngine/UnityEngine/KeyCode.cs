// Stand-in for Unity's KeyCode: the keys the app's scripts ask for.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Alpha5 = 53,
        Alpha6 = 54,
        RightArrow = 275,
    }
}
