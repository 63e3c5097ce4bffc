using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the preserve aspect on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image PreserveAspect", "Sets the preserve aspect on an Image.")]
    internal sealed class ImageSetPreserveAspect : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("preserveAspect", "The preserve aspect value to set for the Image.")]
        private InputPort<bool> preserveAspect = new InputPort<bool>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.preserveAspect = this.preserveAspect.GetValue();
            }

            SetAsDone();
        }
    }
}
