using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the fill origin on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image FillOrigin", "Sets the fill origin on an Image.")]
    internal sealed class ImageSetFillOrigin : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillOrigin", "The fill origin value to set for the Image.")]
        private InputPort<int> fillOrigin = new InputPort<int>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.fillOrigin = this.fillOrigin.GetValue();
            }

            SetAsDone();
        }
    }
}
