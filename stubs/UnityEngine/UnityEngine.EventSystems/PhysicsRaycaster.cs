// Stand-in for Unity's PhysicsRaycaster: on a camera, finds the 3D colliders under a pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera eventCamera = GetComponent<Camera>();
            if (eventCamera == null) return;
            foreach (RaycastHit hit in Physics.RaycastAll(eventCamera.ScreenPointToRay(eventData.position)))
                resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject, distance = hit.distance, screenPosition = eventData.position });
        }
    }
}
