// Stand-in for Unity's HorizontalLayoutGroup: a component that can be turned on and off; it lays nothing out (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : UIBehaviour
    {
    }
}
