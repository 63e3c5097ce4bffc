/*
 * Graph action node that resolves a kids lock popup from its input port and asks it to
 * ResetChallenge, finishing right after the call returns.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Reset Challenge in Kids Lock Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/KidsLockPopup/KidsLockPopup Reset Challenge", "Calls the Reset Challenge in Kids Lock Popup.")]
    internal sealed class KidsLockPopupCallResetChallenge : ScriptAction
    {
        /// <summary>
        /// Kids Lock Popup (API)
        /// </summary>
        [ScriptPort("kidsLockPopup", "The Kids Lock Popup.")]
        private InputPort<ApplicationUI.KidsLockPopup> kidsLockPopup = new InputPort<ApplicationUI.KidsLockPopup>();

        protected override void OnExecuted()
        {
            ApplicationUI.KidsLockPopup kidsLockPopupInstance = kidsLockPopup.GetValue();

            // A null popup makes the node a no-op that still completes, without logging.
            if (kidsLockPopupInstance != null)
            {
                kidsLockPopupInstance.ResetChallenge();
            }


            // Completion follows the call, so the next node runs only after the reset has
            // returned.
            this.SetAsDone();
        }
    }
}
