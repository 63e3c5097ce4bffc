/*
 * Branch node that reads ChallengeDone from a kids lock popup and routes the graph to its true or
 * false output accordingly.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Gets the challenge done from a Kids Lock Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/KidsLockPopup/Get/Get KidsLockPopup ChallengeDone", "Gets the challenge done from a Kids Lock Popup.")]
    internal sealed class KidsLockPopupGetChallengeDone : BranchScriptAction
    {
        /// <summary>
        /// Kids Lock Popup (API)
        /// </summary>
        [ScriptPort("kidsLockPopup", "The Kids Lock Popup.")]
        private InputPort<ApplicationUI.KidsLockPopup> kidsLockPopup = new InputPort<ApplicationUI.KidsLockPopup>();

        /// <summary>
        /// There is no SetAsDone here: flow continues only through ExecuteOnTrue or ExecuteOnFalse,
        /// and each path calls exactly one of them.
        /// </summary>
        protected override void OnExecuted()
        {
            ApplicationUI.KidsLockPopup kidsLockPopupInstance = kidsLockPopup.GetValue();

            if (kidsLockPopupInstance != null)
            {
                if (kidsLockPopupInstance.ChallengeDone)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'kidsLockPopup' is null!");

                // A missing popup is logged, then treated like an unfinished challenge, so the
                // false branch runs.
                ExecuteOnFalse();
            }

        }
    }
}
