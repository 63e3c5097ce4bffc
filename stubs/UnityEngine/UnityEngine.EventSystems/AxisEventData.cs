// Stand-in for Unity's AxisEventData: a move (navigation) event's vector and direction.
namespace UnityEngine.EventSystems
{
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }
}
