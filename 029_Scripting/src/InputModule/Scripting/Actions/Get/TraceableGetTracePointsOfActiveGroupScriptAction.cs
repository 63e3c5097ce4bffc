/*
 * Finds the Traceable component on the input GameObject, takes its active TraceGroup and outputs
 * the array returned by the group's GetTracePoints. The output is null when no group is active.
 * When the object or component is missing, an error is logged and the output is left untouched.
 * The node is marked done on every path, so a failed lookup still lets the script move on.
 */
using UnityEngine;

namespace InputModule.ScriptingNodes.Actions.Get
{

    /// <summary>
    /// Returns the trace points of the currently active trace group on the given traceable.
    /// </summary>
    [CalmScript.ScriptNode("Actions/Input/Traceable Get Trace Points Of Active Group", "Returns the currently active trace group's trace points.")]
    internal sealed class TraceableGetTracePointsOfActiveGroupScriptAction : CalmScript.ScriptAction
    {

        [CalmScript.ScriptPort("traceable", "The game object to get trace points for.")]
        private CalmScript.InputPort<GameObject> traceable = new CalmScript.InputPort<GameObject>();
        [CalmScript.ScriptPort("tracePoints", "The trace points of the currently active trace group of the given Traceable, if available. Null if no trace group is active.")]
        private CalmScript.OutputPort<GameObject[]> tracePoints = new CalmScript.OutputPort<GameObject[]>();


        protected override void OnExecuted()
        {
            var go = traceable.GetValue();
            if (go != null)
            {
                Traceable comp = go.GetComponent<Traceable>();
                if (comp != null)
                {
                    TraceGroup group = comp.ActiveTraceGroup;
                    if (group != null)
                    {
                        // The array from GetTracePoints is forwarded exactly as returned, with no
                        // filtering or copying in this node.
                        tracePoints.Value = group.GetTracePoints();
                    }
                    else
                    {
                        // Null, not an empty array, is the signal that no group is active.
                        tracePoints.Value = null;
                    }
                }
                else
                {
                    LogError("No Traceable component found on GameObject!");
                }
            }
            else
            {
                LogError("No Traceable GameObject set!");
            }

            SetAsDone();
        }
    }
}
