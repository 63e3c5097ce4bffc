/*
 * Graph action node that forwards one call, VideoButtonWait, to the home menu function read from
 * its input port, then completes.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Video Button Wait in Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Video Button Wait", "Calls the Video Button Wait in Home Menu Function.")]
    internal sealed class HomeMenuFunctionCallVideoButtonWait : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        protected override void OnExecuted()
        {
            // Read once per execution, so the port's current value is used each time the node
            // fires.
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();

            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.VideoButtonWait();
            }


            // Called unconditionally; a missing instance only skips the call.
            this.SetAsDone();
        }
    }
}
