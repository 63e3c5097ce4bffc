using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the override sprite on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image OverrideSprite", "Sets the override sprite on an Image.")]
    internal sealed class ImageSetOverrideSprite : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("overrideSprite", "The override sprite value to set for the Image.")]
        private InputPort<UnityEngine.Sprite> overrideSprite = new InputPort<UnityEngine.Sprite>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.overrideSprite = this.overrideSprite.GetValue();
            }

            SetAsDone();
        }
    }
}
