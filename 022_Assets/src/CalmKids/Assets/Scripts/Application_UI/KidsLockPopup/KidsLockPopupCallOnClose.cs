using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Close in Kids Lock Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/KidsLockPopup/KidsLockPopup On Close", "Calls the On Close in Kids Lock Popup.")]
    internal sealed class KidsLockPopupCallOnClose : ScriptAction
    {
        /// <summary>
        /// Kids Lock Popup (API)
        /// </summary>
        [ScriptPort("kidsLockPopup", "The Kids Lock Popup.")]
        private InputPort<ApplicationUI.KidsLockPopup> kidsLockPopup = new InputPort<ApplicationUI.KidsLockPopup>();

        protected override void OnExecuted()
        {
            ApplicationUI.KidsLockPopup kidsLockPopupInstance = kidsLockPopup.GetValue();

            if (kidsLockPopupInstance != null)
            {
                kidsLockPopupInstance.OnClose();
            }


            this.SetAsDone();
        }
    }
}
