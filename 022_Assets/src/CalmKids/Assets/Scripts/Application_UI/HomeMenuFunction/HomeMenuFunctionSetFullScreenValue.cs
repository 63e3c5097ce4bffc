using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Sets the full screen value on a Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/Set/Set HomeMenuFunction FullScreenValue", "Sets the full screen value on a Home Menu Function.")]
    internal sealed class HomeMenuFunctionSetFullScreenValue : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        /// <summary>
        /// The full screen value value to set for the Home Menu Function.
        /// </summary>
        [ScriptPort("fullScreenValue", "The full screen value value to set for the Home Menu Function.")]
        private InputPort<bool> fullScreenValue = new InputPort<bool>();

        protected override void OnExecuted()
        {
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();

            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.FullScreenValue = fullScreenValue.GetValue();
            }
            else
            {
                LogError("Instance 'homeMenuFunction' is null!");
            }

            this.SetAsDone();
        }
    }
}
