/*
 * Reads an Image's alpha hit-test threshold into a float output port when the node executes, and
 * writes 0 if no Image is connected.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the event alpha threshold from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image EventAlphaThreshold", "Gets the event alpha threshold from an Image.")]
    internal sealed class ImageGetEventAlphaThreshold : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        /// <summary>
        /// The port is named eventAlphaThreshold, but it is filled from
        /// alphaHitTestMinimumThreshold.
        /// </summary>
        [ScriptPort("eventAlphaThreshold", "The resulting event alpha threshold from the Image.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            // Unity's overloaded equality also treats a destroyed Image as null here.
            if (obj != null)
            {
                this.result.Value = obj.alphaHitTestMinimumThreshold;
            }
            else
            {
                // A missing Image and a real threshold of 0 look the same downstream.
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
