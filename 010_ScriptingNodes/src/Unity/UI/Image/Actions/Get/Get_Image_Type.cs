/*
 * Reads an Image's draw type enum into an output port on execution, and defaults to Simple when
 * the Image input is null or destroyed.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the type from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image Type", "Gets the type from an Image.")]
    internal sealed class ImageGetType : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("type", "The resulting type from the Image.")]
        private OutputPort<UnityEngine.UI.Image.Type> result = new OutputPort<UnityEngine.UI.Image.Type>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.type;
            }
            else
            {
                // Simple is also sent for a missing Image, so it cannot by itself confirm that a
                // Simple-type Image exists.
                this.result.Value = UnityEngine.UI.Image.Type.Simple;
            }

            // Called after either branch.
            SetAsDone();
        }
    }
}
