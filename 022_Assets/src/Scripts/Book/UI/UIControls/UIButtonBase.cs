using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// A book button: its Button's clicks reach OnButtonClick.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class UIButtonBase : InteractableBase
    {
        public Button Button { get { return GetComponent<Button>(); } }
    }
}
