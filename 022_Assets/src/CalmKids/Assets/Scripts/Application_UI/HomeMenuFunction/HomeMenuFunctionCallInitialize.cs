/*
 * Graph action node that reads a home menu function from its input port and, when one is supplied,
 * runs its Initialize, then finishes the node whether or not the call was made.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Initialize in Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Initialize", "Calls the Initialize in Home Menu Function.")]
    internal sealed class HomeMenuFunctionCallInitialize : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        protected override void OnExecuted()
        {
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();

            // An unset port is skipped silently, with no error logged.
            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.Initialize();
            }


            this.SetAsDone();
        }
    }
}
