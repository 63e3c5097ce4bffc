/*
 * Reads the LatestDrawPosition of a Drawable component on the GameObject from the input port and
 * publishes it on a Vector3 output port. A missing GameObject or component is reported through
 * LogError and leaves the output unwritten.
 */
using UnityEngine;

namespace InputModule.ScriptingNodes.Actions.Get
{

    /// <summary>
    /// Returns the world position where the latest draw occured.
    /// </summary>
    [CalmScript.ScriptNode("Actions/Input/Get Latest Draw Position", "Gets the world position where the latest draw occured.", OldClassFullName = "InputModule.ScriptingNodes.Actions.Get.TraceableGetLatestTracePositionScriptAction")]
    internal sealed class DrawableGetLatestDrawPositionScriptAction : CalmScript.ScriptAction
    {

        [CalmScript.ScriptPort("drawable", "The game object to get latest draw position for.")]
        private CalmScript.InputPort<GameObject> drawable = new CalmScript.InputPort<GameObject>();
        [CalmScript.ScriptPort("latestPosition", "The latest world position where a draw occured.")]
        private CalmScript.OutputPort<Vector3> latestPosition = new CalmScript.OutputPort<Vector3>();


        protected override void OnExecuted()
        {
            // The output is assigned only when both the object and its Drawable component are
            // found.
            var go = drawable.GetValue();
            if (go != null)
            {
                Drawable comp = go.GetComponent<Drawable>();
                if (comp != null)
                {
                    latestPosition.Value = comp.LatestDrawPosition;
                }
                else
                {
                    LogError("No Drawable component found on GameObject!");
                }
            }
            else
            {
                LogError("No Drawable GameObject set!");
            }

            // This runs on success and on both error branches, so the node finishes even when the
            // lookup fails.
            SetAsDone();
        }
    }
}
