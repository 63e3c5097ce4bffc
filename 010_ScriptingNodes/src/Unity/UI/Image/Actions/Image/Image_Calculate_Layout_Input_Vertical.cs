using CalmScript;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action calls the function CalculateLayoutInputVertical in Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Image Calculate Layout Input Vertical", "Calls the Calculate Layout Input Vertical in Image.")]
    internal sealed class ImageCallCalculateLayoutInputVertical : ScriptAction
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
                obj.CalculateLayoutInputVertical();
            }

            SetAsDone();
        }
    }
}
