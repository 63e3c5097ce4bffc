/*
 * Outputs the sprite assigned to an Image, or null when no live Image is connected, whenever the
 * node executes.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the sprite from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image Sprite", "Gets the sprite from an Image.")]
    internal sealed class ImageGetSprite : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("sprite", "The resulting sprite from the Image.")]
        private OutputPort<UnityEngine.Sprite> result = new OutputPort<UnityEngine.Sprite>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                // Sprite is a reference type, so the port holds the same Sprite object the Image
                // uses.
                this.result.Value = obj.sprite;
            }
            else
            {
                // Downstream nodes get null for a missing Image.
                this.result.Value = null;
            }

            // Reached on both paths.
            SetAsDone();
        }
    }
}
