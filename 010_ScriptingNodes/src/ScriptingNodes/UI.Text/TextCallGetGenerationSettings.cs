/*
 * Asks a Text for the TextGenerationSettings it would use inside an area of the given extents, and
 * writes them to the result output port. Both input ports are read first. A present Text supplies
 * settings for those extents, while a missing one yields the struct's default, so the output is
 * written on both paths before SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to call the Get Generation Settings in a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Text Get Generation Settings", "Calls the Get Generation Settings in Text.")]
    sealed class TextCallGetGenerationSettings : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("extents", "The extents parameter.")]
#pragma warning disable IDE1006
        readonly InputPort<global::UnityEngine.Vector2> extents = new InputPort<global::UnityEngine.Vector2>();
#pragma warning restore IDE1006
        [ScriptPort("result", "The return value.")]
#pragma warning disable IDE1006
        readonly OutputPort<global::UnityEngine.TextGenerationSettings> result = new OutputPort<global::UnityEngine.TextGenerationSettings>();
#pragma warning restore IDE1006

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            // Read before the null check, so the extents port is consumed even when the Text is
            // missing.
            global::UnityEngine.Vector2 extents_2 = extents.GetValue();
            if (_cs_text != null)
            {
                global::UnityEngine.TextGenerationSettings result_2 = _cs_text.GetGenerationSettings(extents_2);
                result.Value = result_2;
            }
            else
            {
                // default() leaves every field of the settings at its zero or null value.
                result.Value = default(global::UnityEngine.TextGenerationSettings);
            }
            SetAsDone();
        }
    }
}
