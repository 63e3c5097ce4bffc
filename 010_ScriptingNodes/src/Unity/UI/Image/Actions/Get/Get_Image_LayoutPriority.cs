/*
 * Reads an Image's layout priority into an integer output when executed, using 0 if the Image
 * input is empty or destroyed.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the layout priority from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image LayoutPriority", "Gets the layout priority from an Image.")]
    internal sealed class ImageGetLayoutPriority : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("layoutPriority", "The resulting layout priority from the Image.")]
        private OutputPort<int> result = new OutputPort<int>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.layoutPriority;
            }
            else
            {
                // Every path assigns the output, so each run leaves a value from that run.
                this.result.Value = 0;
            }

            // Placed after the branch so that completion does not depend on having an Image.
            SetAsDone();
        }
    }
}
