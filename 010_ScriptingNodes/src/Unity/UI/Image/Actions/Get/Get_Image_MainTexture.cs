/*
 * Fetches the texture an Image renders with and passes it to a Texture output port, or null when
 * no Image is available.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the main texture from an Image.
    /// </summary>
    [ScriptNode("Actions/UI/Image/Get/Get Image MainTexture", "Gets the main texture from an Image.")]
    internal sealed class ImageGetMainTexture : ScriptAction
    {
        [ScriptPort("image", "The Image.")]
        private InputPort<UnityEngine.UI.Image> image = new InputPort<UnityEngine.UI.Image>();

        [ScriptPort("mainTexture", "The resulting main texture from the Image.")]
        private OutputPort<UnityEngine.Texture> result = new OutputPort<UnityEngine.Texture>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.Image obj = this.image.GetValue();
            if (obj != null)
            {
                // The texture is passed by reference, and no copy is made.
                this.result.Value = obj.mainTexture;
            }
            else
            {
                // Nodes reading this port must handle null, since it is sent whenever the Image is
                // missing or destroyed.
                this.result.Value = null;
            }

            SetAsDone();
        }
    }
}
