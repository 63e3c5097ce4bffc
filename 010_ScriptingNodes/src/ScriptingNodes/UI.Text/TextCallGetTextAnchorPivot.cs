/*
 * Maps a TextAnchor to the normalized pivot Unity's Text uses for that anchor and outputs it. The
 * call is static, so no Text component is involved and no null check is needed.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to call the Get Text Anchor Pivot in a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Text Get Text Anchor Pivot", "Calls the Get Text Anchor Pivot in Text.")]
    sealed class TextCallGetTextAnchorPivot : ScriptAction
    {
        [ScriptPort("anchor", "The anchor parameter.")]
#pragma warning disable IDE1006
        readonly InputPort<global::UnityEngine.TextAnchor> anchor = new InputPort<global::UnityEngine.TextAnchor>();
#pragma warning restore IDE1006
        [ScriptPort("result", "The return value.")]
#pragma warning disable IDE1006
        readonly OutputPort<global::UnityEngine.Vector2> result = new OutputPort<global::UnityEngine.Vector2>();
#pragma warning restore IDE1006

        protected override void OnExecuted()
        {
            global::UnityEngine.TextAnchor anchor_2 = anchor.GetValue();
            // For example, MiddleCenter gives (0.5, 0.5) and LowerRight gives (1, 0); x runs from
            // 0 at the left to 1 at the right, and y from 0 at the bottom to 1 at the top.
            global::UnityEngine.Vector2 result_2 = global::UnityEngine.UI.Text.GetTextAnchorPivot(anchor_2);
            result.Value = result_2;
            SetAsDone();
        }
    }
}
