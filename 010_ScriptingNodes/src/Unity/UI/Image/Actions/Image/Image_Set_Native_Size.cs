using CalmScript;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action calls the function SetNativeSize in Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Image Set Native Size", "Calls the Set Native Size in Image.")]
    internal sealed class ImageCallSetNativeSize : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.SetNativeSize();
            }

            SetAsDone();
        }
    }
}
