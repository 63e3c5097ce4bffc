using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the fill origin from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image FillOrigin", "Gets the fill origin from an Image.")]
    internal sealed class ImageGetFillOrigin : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillOrigin", "The resulting fill origin from the Image.")]
        private OutputPort<int> result = new OutputPort<int>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.fillOrigin;
            }
            else
            {
                this.result.Value = 0;
            }

            SetAsDone();
        }
    }
}
