// Stand-in for Unity's BaseRaycaster: a component that finds what is under a pointer for the event system.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        /// <summary>The camera the raycaster's screen points are in; none by default.</summary>
        public virtual Camera eventCamera { get { return null; } }
    }
}
