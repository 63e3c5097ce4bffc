using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the fill method on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image FillMethod", "Sets the fill method on an Image.")]
    internal sealed class ImageSetFillMethod : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillMethod", "The fill method value to set for the Image.")]
        private InputPort<UnityEngine.UI.Image.FillMethod> fillMethod = new InputPort<UnityEngine.UI.Image.FillMethod>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.fillMethod = this.fillMethod.GetValue();
            }

            SetAsDone();
        }
    }
}
