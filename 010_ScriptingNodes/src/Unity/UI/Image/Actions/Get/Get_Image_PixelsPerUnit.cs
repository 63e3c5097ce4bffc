using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the pixels per unit from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image PixelsPerUnit", "Gets the pixels per unit from an Image.")]
    internal sealed class ImageGetPixelsPerUnit : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("pixelsPerUnit", "The resulting pixels per unit from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.pixelsPerUnit;
            }
            else
            {
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
