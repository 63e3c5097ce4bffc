using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the has border from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image HasBorder", "Gets the has border from an Image.")]
    internal sealed class ImageGetHasBorder : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("hasBorder", "The resulting has border from the Image.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.hasBorder;
            }
            else
            {
                this.result.Value = false;
            }

            SetAsDone();
        }
    }
}
