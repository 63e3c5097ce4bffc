/*
 * Outputs the flexible width an Image reports for layout, substitutes 0 when the Image input is
 * null or destroyed, then marks the node done.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the flexible width from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image FlexibleWidth", "Gets the flexible width from an Image.")]
    internal sealed class ImageGetFlexibleWidth : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("flexibleWidth", "The resulting flexible width from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            // Unity's equality operator makes a destroyed Image compare equal to null.
            if (obj != null)
            {
                this.result.Value = obj.flexibleWidth;
            }
            else
            {
                // This matches the float default, so no Image and a real 0 read alike.
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
