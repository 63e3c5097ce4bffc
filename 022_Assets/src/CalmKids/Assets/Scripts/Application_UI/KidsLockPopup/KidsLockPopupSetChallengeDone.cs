using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Sets the challenge done on a Kids Lock Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/KidsLockPopup/Set/Set KidsLockPopup ChallengeDone", "Sets the challenge done on a Kids Lock Popup.")]
    internal sealed class KidsLockPopupSetChallengeDone : ScriptAction
    {
        /// <summary>
        /// Kids Lock Popup (API)
        /// </summary>
        [ScriptPort("kidsLockPopup", "The Kids Lock Popup.")]
        private InputPort<ApplicationUI.KidsLockPopup> kidsLockPopup = new InputPort<ApplicationUI.KidsLockPopup>();

        /// <summary>
        /// The challenge done value to set for the Kids Lock Popup.
        /// </summary>
        [ScriptPort("challengeDone", "The challenge done value to set for the Kids Lock Popup.")]
        private InputPort<bool> challengeDone = new InputPort<bool>();

        protected override void OnExecuted()
        {
            ApplicationUI.KidsLockPopup kidsLockPopupInstance = kidsLockPopup.GetValue();

            if (kidsLockPopupInstance != null)
            {
                kidsLockPopupInstance.ChallengeDone = challengeDone.GetValue();
            }
            else
            {
                LogError("Instance 'kidsLockPopup' is null!");
            }

            this.SetAsDone();
        }
    }
}
