// Stand-in for Unity's CanvasGroup: a UI graphic on its object takes no pointer while blocksRaycasts is off.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public bool blocksRaycasts { get; set; } = true;
        public float alpha { get; set; } = 1f;

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }
    }
}
