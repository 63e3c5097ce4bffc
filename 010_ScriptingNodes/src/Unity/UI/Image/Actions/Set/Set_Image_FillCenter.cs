using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the fill center on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image FillCenter", "Sets the fill center on an Image.")]
    internal sealed class ImageSetFillCenter : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillCenter", "The fill center value to set for the Image.")]
        private InputPort<bool> fillCenter = new InputPort<bool>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.fillCenter = this.fillCenter.GetValue();
            }

            SetAsDone();
        }
    }
}
