// Stand-in for Unity's RaycastResult: what a pointer hit, where on the screen, and in which drawing order.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public Vector2 screenPosition;

        public bool isValid { get { return gameObject != null; } }

        public override string ToString()
        {
            return isValid ? string.Format("Name: {0}, Distance: {1}, Index: {2}, Depth: {3}, ScreenPosition: {4}", gameObject.name, distance, index, depth, screenPosition) : "";
        }
    }
}
