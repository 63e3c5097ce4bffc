// Stand-in for Unity's Touch: one finger on the screen in a frame, as the caller of Input.SetTouches gives it.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }
}
