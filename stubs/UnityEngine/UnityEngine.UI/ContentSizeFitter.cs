// Stand-in for Unity's ContentSizeFitter: nothing is laid out, so fitting changes no size.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public void SetLayoutVertical() { }
    }
}
