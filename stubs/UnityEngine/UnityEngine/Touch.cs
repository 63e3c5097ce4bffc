// Stand-in for Unity's Touch: a finger on the screen, its id, screen position and phase.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
}
