using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Set Button Full Screen in Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Set Button Full Screen", "Calls the Set Button Full Screen in Home Menu Function.")]
    internal sealed class HomeMenuFunctionCallSetButtonFullScreen : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        /// <summary>
        /// The play button pos to call SetButtonFullScreen in Home Menu Function.
        /// </summary>
        [ScriptPort("playButtonPos", "The play button pos.")]
        private InputPort<UnityEngine.Vector3> playButtonPos = new InputPort<UnityEngine.Vector3>();

        /// <summary>
        /// The full screen button pos to call SetButtonFullScreen in Home Menu Function.
        /// </summary>
        [ScriptPort("fullScreenButtonPos", "The full screen button pos.")]
        private InputPort<UnityEngine.Vector3> fullScreenButtonPos = new InputPort<UnityEngine.Vector3>();

        protected override void OnExecuted()
        {
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();
            UnityEngine.Vector3 playButtonPosInstance = playButtonPos.GetValue();
            UnityEngine.Vector3 fullScreenButtonPosInstance = fullScreenButtonPos.GetValue();

            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.SetButtonFullScreen(playButtonPosInstance, fullScreenButtonPosInstance);
            }


            this.SetAsDone();
        }
    }
}
