using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the event alpha threshold on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image EventAlphaThreshold", "Sets the event alpha threshold on an Image.")]
    internal sealed class ImageSetEventAlphaThreshold : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("eventAlphaThreshold", "The event alpha threshold value to set for the Image.")]
        private InputPort<float> eventAlphaThreshold = new InputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.alphaHitTestMinimumThreshold = this.eventAlphaThreshold.GetValue();
            }

            SetAsDone();
        }
    }
}
