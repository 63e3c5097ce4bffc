using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the min height from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image MinHeight", "Gets the min height from an Image.")]
    internal sealed class ImageGetMinHeight : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("minHeight", "The resulting min height from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.minHeight;
            }
            else
            {
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
