/*
 * Reads the integer SuccessPercentage from a PathTraceable component on the input GameObject and
 * publishes it on an int output port. A missing object or a missing PathTraceable is logged and
 * leaves the output unassigned. The node finishes through SetAsDone in every case.
 */
using UnityEngine;

namespace InputModule.ScriptingNodes.Actions.Get
{

    /// <summary>
    /// Returns the configured success percentage of the given traceable.
    /// </summary>
    [CalmScript.ScriptNode("Actions/Input/Traceable Get Success Percentage", "Returns the configured success percentage on the given Traceable.")]
    internal sealed class TraceableGetSuccessPercentageScriptAction : CalmScript.ScriptAction
    {

        [CalmScript.ScriptPort("traceable", "The game object to get trace points for.")]
        private CalmScript.InputPort<GameObject> traceable = new CalmScript.InputPort<GameObject>();
        [CalmScript.ScriptPort("successPercentage", "The tracing success percentage on the given Traceable.")]
        private CalmScript.OutputPort<int> successPercentage = new CalmScript.OutputPort<int>();


        protected override void OnExecuted()
        {
            var go = traceable.GetValue();
            if (go != null)
            {
                // The lookup asks for PathTraceable specifically, so any GameObject without that
                // component type (or a type derived from it) falls into the error branch below.
                PathTraceable comp = go.GetComponent<PathTraceable>();

                if (comp != null)
                {
                    successPercentage.Value = comp.SuccessPercentage;
                }
                else
                {
                    LogError("No PathTraceable component found on GameObject!");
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
