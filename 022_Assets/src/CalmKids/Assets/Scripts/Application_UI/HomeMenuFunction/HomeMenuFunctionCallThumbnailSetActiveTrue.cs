/*
 * Graph action node that takes a home menu function from its single input port and calls
 * ThumbnailSetActiveTrue on it, passing no arguments.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Thumbnail Set Active True in Home Menu Function. (Node)
    /// </summary>
    [ScriptNode("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Thumbnail Set Active True", "Calls the Thumbnail Set Active True in Home Menu Function.")]
    internal sealed class HomeMenuFunctionCallThumbnailSetActiveTrue : ScriptAction
    {
        /// <summary>
        /// Home Menu Function (API)
        /// </summary>
        [ScriptPort("homeMenuFunction", "The Home Menu Function.")]
        private InputPort<ApplicationUI.HomeMenuFunction> homeMenuFunction = new InputPort<ApplicationUI.HomeMenuFunction>();

        protected override void OnExecuted()
        {
            ApplicationUI.HomeMenuFunction homeMenuFunctionInstance = homeMenuFunction.GetValue();

            // With no instance connected nothing is called or logged, yet the node still completes
            // below.
            if (homeMenuFunctionInstance != null)
            {
                homeMenuFunctionInstance.ThumbnailSetActiveTrue();
            }


            // Reached on both paths, so the graph does not stall here when the port is empty.
            this.SetAsDone();
        }
    }
}
