// Stand-in for Unity's Mask: a component that can be turned on and off; it clips nothing (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }
}
