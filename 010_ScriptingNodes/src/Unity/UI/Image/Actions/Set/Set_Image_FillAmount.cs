using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the fill amount on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image FillAmount", "Sets the fill amount on an Image.")]
    internal sealed class ImageSetFillAmount : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillAmount", "The fill amount value to set for the Image.")]
        private InputPort<float> fillAmount = new InputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.fillAmount = this.fillAmount.GetValue();
            }

            SetAsDone();
        }
    }
}
