/*
 * Collects every TraceGroup of the Traceable component on the input GameObject, active or not, and
 * outputs the GameObjects those groups sit on. The conversion goes through a list sized to the
 * group count. A null or empty group array produces an empty array rather than null. A missing
 * object or component logs an error and writes nothing. SetAsDone runs in all cases.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InputModule.ScriptingNodes.Actions.Get
{

    /// <summary>
    /// Returns all trace groups on the given traceable.
    /// </summary>
    [CalmScript.ScriptNode("Actions/Input/Traceable Get All Trace Groups", "Returns all the trace groups of the given Traceable, active or not.")]
    internal sealed class TraceableGetAllTraceGroupsScriptAction : CalmScript.ScriptAction
    {

        [CalmScript.ScriptPort("traceable", "The game object to get trace groups for.")]
        private CalmScript.InputPort<GameObject> traceable = new CalmScript.InputPort<GameObject>();
        [CalmScript.ScriptPort("traceGroups", "All of the given Traceable's trace groups.")]
        private CalmScript.OutputPort<GameObject[]> traceGroups = new CalmScript.OutputPort<GameObject[]>();


        protected override void OnExecuted()
        {
            var go = traceable.GetValue();
            if (go != null)
            {
                Traceable comp = go.GetComponent<Traceable>();
                if (comp != null)
                {
                    TraceGroup[] groups = comp.TraceGroups;
                    // For example, a Traceable with three groups yields a three-element array in
                    // the same order. Zero groups or a null TraceGroups array both give a
                    // zero-length array.
                    if (groups != null && groups.Length > 0)
                    {
                        List<GameObject> groupObjects = new List<GameObject>(groups.Length);
                        for (int i = 0; i < groups.Length; i++)
                        {
                            groupObjects.Add(groups[i].gameObject);
                        }
                        traceGroups.Value = groupObjects.ToArray();
                    }
                    else
                    {
                        traceGroups.Value = new GameObject[0];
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
