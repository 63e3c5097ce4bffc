using CalmScript;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action calls the function CalculateLayoutInputHorizontal in Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Image Calculate Layout Input Horizontal", "Calls the Calculate Layout Input Horizontal in Image.")]
    internal sealed class ImageCallCalculateLayoutInputHorizontal : ScriptAction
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
                obj.CalculateLayoutInputHorizontal();
            }

            SetAsDone();
        }
    }
}
