using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Button Number Check in Kids Lock Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/KidsLockPopup/KidsLockPopup On Button Number Check", "Calls the On Button Number Check in Kids Lock Popup.")]
    internal sealed class KidsLockPopupCallOnButtonNumberCheck : ScriptAction
    {
        /// <summary>
        /// Kids Lock Popup (API)
        /// </summary>
        [ScriptPort("kidsLockPopup", "The Kids Lock Popup.")]
        private InputPort<ApplicationUI.KidsLockPopup> kidsLockPopup = new InputPort<ApplicationUI.KidsLockPopup>();

        /// <summary>
        /// The text num obj to call OnButtonNumberCheck in Kids Lock Popup.
        /// </summary>
        [ScriptPort("textNumObj", "The text num obj.")]
        private InputPort<UnityEngine.GameObject> textNumObj = new InputPort<UnityEngine.GameObject>();

        protected override void OnExecuted()
        {
            ApplicationUI.KidsLockPopup kidsLockPopupInstance = kidsLockPopup.GetValue();
            UnityEngine.GameObject textNumObjInstance = textNumObj.GetValue();

            if (kidsLockPopupInstance != null)
            {
                kidsLockPopupInstance.OnButtonNumberCheck(textNumObjInstance);
            }


            this.SetAsDone();
        }
    }
}
