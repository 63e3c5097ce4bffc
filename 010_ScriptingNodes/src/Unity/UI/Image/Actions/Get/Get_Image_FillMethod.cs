/*
 * Copies an Image's fillMethod enum to an output port on execution, and falls back to Horizontal
 * when the Image input is null or destroyed.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the fill method from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image FillMethod", "Gets the fill method from an Image.")]
    internal sealed class ImageGetFillMethod : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillMethod", "The resulting fill method from the Image.")]
        private OutputPort<UnityEngine.UI.Image.FillMethod> result = new OutputPort<UnityEngine.UI.Image.FillMethod>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.fillMethod;
            }
            else
            {
                // A missing Image emits Horizontal, the same value as an Image set to horizontal
                // fill.
                this.result.Value = UnityEngine.UI.Image.FillMethod.Horizontal;
            }

            // Called after either branch, so the node completes even without an Image.
            SetAsDone();
        }
    }
}
