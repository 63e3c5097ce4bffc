/*
 * Reads an Image's overrideSprite into a Sprite output on execution; a null or destroyed Image
 * yields null instead.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the override sprite from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image OverrideSprite", "Gets the override sprite from an Image.")]
    internal sealed class ImageGetOverrideSprite : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("overrideSprite", "The resulting override sprite from the Image.")]
        private OutputPort<UnityEngine.Sprite> result = new OutputPort<UnityEngine.Sprite>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            // Unity's == also reports destroyed objects as null, so no property is read from them.
            if (obj != null)
            {
                this.result.Value = obj.overrideSprite;
            }
            else
            {
                // Null is emitted both for a missing Image and for an Image whose getter returns
                // null.
                this.result.Value = null;
            }

            SetAsDone();
        }
    }
}
