using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Kids Lock Pupup Show in Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction On Kids Lock Pupup Show", "Calls the On Kids Lock Pupup Show in Home Menu Function.")]
    internal sealed class HomeMenuFunctionCallOnKidsLockPupupShow : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        protected override void OnExecuted()
        {
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();

            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.OnKidsLockPupupShow();
            }


            this.SetAsDone();
        }
    }
}
