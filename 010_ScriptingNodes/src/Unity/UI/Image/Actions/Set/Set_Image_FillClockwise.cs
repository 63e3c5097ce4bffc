using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action sets the fill clockwise on an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Set/Set Image FillClockwise", "Sets the fill clockwise on an Image.")]
    internal sealed class ImageSetFillClockwise : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("fillClockwise", "The fill clockwise value to set for the Image.")]
        private InputPort<bool> fillClockwise = new InputPort<bool>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                obj.fillClockwise = this.fillClockwise.GetValue();
            }

            SetAsDone();
        }
    }
}
