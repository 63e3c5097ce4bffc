/*
 * Reports whether an Image keeps its aspect ratio, sends false when the Image input is null or
 * destroyed, then finishes the node.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the preserve aspect from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image PreserveAspect", "Gets the preserve aspect from an Image.")]
    internal sealed class ImageGetPreserveAspect : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("preserveAspect", "The resulting preserve aspect from the Image.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            // Destroyed Images fail this check through Unity's overloaded equality.
            if (obj != null)
            {
                this.result.Value = obj.preserveAspect;
            }
            else
            {
                // False here looks the same as an Image with the option off.
                this.result.Value = false;
            }

            // Runs on both branches.
            SetAsDone();
        }
    }
}
