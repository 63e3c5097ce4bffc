/*
 * Reads the float Tolerance of a PathTraceable component on the input GameObject and writes it to
 * a float output port. Each failed lookup is logged and leaves the output unwritten. SetAsDone
 * still runs on every path.
 */
using UnityEngine;

namespace InputModule.ScriptingNodes.Actions.Get
{

    /// <summary>
    /// Returns the configured tolerance of the given traceable.
    /// </summary>
    [CalmScript.ScriptNode("Actions/Input/Traceable Get Tolerance", "Returns the configured tolerance on the given Traceable.")]
    internal sealed class TraceableGetToleranceScriptAction : CalmScript.ScriptAction
    {

        [CalmScript.ScriptPort("traceable", "The game object to get trace points for.")]
        private CalmScript.InputPort<GameObject> traceable = new CalmScript.InputPort<GameObject>();
        [CalmScript.ScriptPort("tolerance", "The tracing tolerance on the given Traceable.")]
        private CalmScript.OutputPort<float> tolerance = new CalmScript.OutputPort<float>();


        protected override void OnExecuted()
        {
            var go = traceable.GetValue();
            if (go != null)
            {
                // Like the success-percentage getter, this needs a PathTraceable component.
                // GetComponent also accepts a type derived from it.
                PathTraceable comp = go.GetComponent<PathTraceable>();

                if (comp != null)
                {
                    tolerance.Value = comp.Tolerance;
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
