/*
 * Outputs whether an Image's fill runs clockwise, or false when no Image is supplied, then
 * completes the node.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the fill clockwise from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image FillClockwise", "Gets the fill clockwise from an Image.")]
    internal sealed class ImageGetFillClockwise : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillClockwise", "The resulting fill clockwise from the Image.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            // Unity's null check also catches a destroyed Image, so fillClockwise is never read
            // from one.
            if (obj != null)
            {
                this.result.Value = obj.fillClockwise;
            }
            else
            {
                // False here cannot be told apart from a real counter-clockwise setting.
                this.result.Value = false;
            }

            // Reached on both branches.
            SetAsDone();
        }
    }
}
