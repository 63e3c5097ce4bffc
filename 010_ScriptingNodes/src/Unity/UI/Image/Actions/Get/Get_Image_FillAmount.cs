using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the fill amount from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image FillAmount", "Gets the fill amount from an Image.")]
    internal sealed class ImageGetFillAmount : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillAmount", "The resulting fill amount from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.fillAmount;
            }
            else
            {
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
