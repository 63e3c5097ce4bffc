using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the min width from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image MinWidth", "Gets the min width from an Image.")]
    internal sealed class ImageGetMinWidth : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("minWidth", "The resulting min width from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.minWidth;
            }
            else
            {
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
