/*
 * Runs an Image's raycast validity test for a screen point and camera taken from input ports and
 * sends the bool result to an output, or false when there is no live Image.
 */
using CalmScript;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action calls the function IsRaycastLocationValid in Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Image Is Raycast Location Valid", "Calls the Is Raycast Location Valid in Image.")]
    internal sealed class ImageCallIsRaycastLocationValid : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("screenPoint", "The screen point parameter.")]
        private InputPort<UnityEngine.Vector2> screenPoint = new InputPort<UnityEngine.Vector2>();

        [ScriptPort("eventCamera", "The event camera parameter.")]
        private InputPort<UnityEngine.Camera> eventCamera = new InputPort<UnityEngine.Camera>();

        [ScriptPort("result", "The return value.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            // Both arguments are read before the Image check, so they are fetched even when the
            // call is skipped.
            UnityEngine.Vector2 screenPoint = this.screenPoint.GetValue();
            // Passed through without a null check, so a null camera goes straight to Unity.
            UnityEngine.Camera eventCamera = this.eventCamera.GetValue();
            if (obj != null)
            {
                bool res = obj.IsRaycastLocationValid(screenPoint, eventCamera);
                this.result.Value = res;
            }
            else
            {
                // A missing Image makes the point count as not valid.
                this.result.Value = false;
            }

            SetAsDone();
        }
    }
}
