using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the sprite on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image Sprite", "Sets the sprite on an Image.")]
    internal sealed class ImageSetSprite : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("sprite", "The sprite value to set for the Image.")]
        private InputPort<UnityEngine.Sprite> sprite = new InputPort<UnityEngine.Sprite>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.sprite = this.sprite.GetValue();
            }

            SetAsDone();
        }
    }
}
