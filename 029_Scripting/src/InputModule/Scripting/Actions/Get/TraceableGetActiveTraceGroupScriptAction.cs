/*
 * Finds the Traceable component on the input GameObject and outputs the GameObject that carries
 * its active TraceGroup, so later nodes receive a GameObject instead of the component. When no
 * group is active, the output is set to null. When the input object or its Traceable is missing,
 * an error is logged and the output is not written. SetAsDone is called on every path.
 */
using UnityEngine;

namespace InputModule.ScriptingNodes.Actions.Get
{

    /// <summary>
    /// Returns the currently active trace group on the given traceable.
    /// </summary>
    [CalmScript.ScriptNode("Actions/Input/Traceable Get Active Trace Group", "Returns the currently active trace group on the given Traceable.")]
    internal sealed class TraceableGetActiveTraceGroupScriptAction : CalmScript.ScriptAction
    {

        [CalmScript.ScriptPort("traceable", "The game object to get the active trace group for.")]
        private CalmScript.InputPort<GameObject> traceable = new CalmScript.InputPort<GameObject>();
        [CalmScript.ScriptPort("traceGroup", "The currently active trace group of the given Traceable, if available. Null if no trace group is active.")]
        private CalmScript.OutputPort<GameObject> traceGroup = new CalmScript.OutputPort<GameObject>();


        protected override void OnExecuted()
        {
            var go = traceable.GetValue();
            if (go != null)
            {
                Traceable comp = go.GetComponent<Traceable>();
                if (comp != null)
                {
                    // ActiveTraceGroup is read once, and the null check below chooses between the
                    // group's GameObject and an explicit null.
                    TraceGroup group = comp.ActiveTraceGroup;
                    if (group != null)
                    {
                        traceGroup.Value = group.gameObject;
                    }
                    else
                    {
                        // Null is written here instead of leaving the port untouched, which
                        // matches the port's description for the no-active-group case.
                        traceGroup.Value = null;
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
