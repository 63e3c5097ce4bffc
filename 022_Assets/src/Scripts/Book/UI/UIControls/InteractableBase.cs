using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// A component answering the click of the Button on its object.
    /// </summary>
    public abstract class InteractableBase : MonoBehaviour
    {
        protected virtual void Awake()
        {
            Button button = GetComponent<Button>();

            if (button != null)
            {
                button.onClick.AddListener(OnButtonClick);
            }
        }

        public virtual void OnButtonClick()
        {
        }
    }
}
