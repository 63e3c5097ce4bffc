using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Sets the video state value on a Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/Set/Set HomeMenuFunction VideoStateValue", "Sets the video state value on a Home Menu Function.")]
    internal sealed class HomeMenuFunctionSetVideoStateValue : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        /// <summary>
        /// The video state value value to set for the Home Menu Function.
        /// </summary>
        [ScriptPort("videoStateValue", "The video state value value to set for the Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction.VideoPlaybackState> videoStateValue = new InputPort<ApplicationUI.HomeMenuFunction.VideoPlaybackState>();

        protected override void OnExecuted()
        {
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();

            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.VideoStateValue = videoStateValue.GetValue();
            }
            else
            {
                LogError("Instance 'homeMenuFunction' is null!");
            }

            this.SetAsDone();
        }
    }
}
