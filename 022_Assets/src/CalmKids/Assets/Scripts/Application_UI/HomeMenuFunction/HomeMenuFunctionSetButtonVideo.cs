using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Sets the button video on a Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/Set/Set HomeMenuFunction ButtonVideo", "Sets the button video on a Home Menu Function.")]
    internal sealed class HomeMenuFunctionSetButtonVideo : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        /// <summary>
        /// The button video value to set for the Home Menu Function.
        /// </summary>
        [ScriptPort("buttonVideo", "The button video value to set for the Home Menu Function.")]
        private InputPort<bool> buttonVideo = new InputPort<bool>();

        protected override void OnExecuted()
        {
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();

            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.ButtonVideo = buttonVideo.GetValue();
            }
            else
            {
                LogError("Instance 'homeMenuFunction' is null!");
            }

            this.SetAsDone();
        }
    }
}
