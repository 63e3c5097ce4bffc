using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the type on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image Type", "Sets the type on an Image.")]
    internal sealed class ImageSetType : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("type", "The type value to set for the Image.")]
        private InputPort<UnityEngine.UI.Image.Type> type = new InputPort<UnityEngine.UI.Image.Type>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.type = this.type.GetValue();
            }

            SetAsDone();
        }
    }
}
