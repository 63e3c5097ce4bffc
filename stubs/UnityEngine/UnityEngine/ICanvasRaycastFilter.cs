// Stand-in for Unity's ICanvasRaycastFilter: a component that can refuse a pointer hit on its UI object.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
