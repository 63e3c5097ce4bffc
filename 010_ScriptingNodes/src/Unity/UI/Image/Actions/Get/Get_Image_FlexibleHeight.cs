/*
 * Reads the flexible height an Image reports as a layout element and outputs it, or 0 when no live
 * Image is connected.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the flexible height from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image FlexibleHeight", "Gets the flexible height from an Image.")]
    internal sealed class ImageGetFlexibleHeight : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("flexibleHeight", "The resulting flexible height from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            // Destroyed Images also fail this check.
            if (obj != null)
            {
                this.result.Value = obj.flexibleHeight;
            }
            else
            {
                // The output is assigned on this path too, so the port always gets a value from
                // this run.
                this.result.Value = 0;
            }

            // Runs whether or not an Image was found.
            SetAsDone();
        }
    }
}
