/*
 * Outputs the preferred width an Image reports as a layout element, writes 0 when no live Image is
 * connected, then completes.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the preferred width from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image PreferredWidth", "Gets the preferred width from an Image.")]
    internal sealed class ImageGetPreferredWidth : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("preferredWidth", "The resulting preferred width from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                // The value is read as Unity reports it at this moment; the node does not run a
                // layout pass first.
                this.result.Value = obj.preferredWidth;
            }
            else
            {
                // A missing Image reads as a preferred width of 0.
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
