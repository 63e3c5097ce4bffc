// Stand-in for Unity's Physics2DRaycaster: on a camera, finds the 2D colliders under a pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class Physics2DRaycaster : PhysicsRaycaster
    {
        readonly RaycastHit2D[] hits = new RaycastHit2D[64];

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera eventCamera = GetComponent<Camera>();
            if (eventCamera == null) return;
            int count = Physics2D.GetRayIntersectionNonAlloc(eventCamera.ScreenPointToRay(eventData.position), hits);
            // Each result's module is left unset in this stub, unlike Unity, which sets it to this
            // raycaster.
            for (int i = 0; i < count; i++)
                resultAppendList.Add(new RaycastResult { gameObject = hits[i].collider.gameObject, distance = hits[i].distance, screenPosition = eventData.position });
        }
    }
}
