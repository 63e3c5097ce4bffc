// Stand-in for Unity's VerticalLayoutGroup: keeps its padding; it lays nothing out (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }
}
