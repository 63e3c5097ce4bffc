/*
 * Script graph node that copies the trace points of the input object's Traceable component to the
 * tracePoints output port, then finishes.
 */
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [ScriptNode("Actions/Input/Get Trace Points", "Gets the current trace points for a Traceable.")]
 sealed class TraceableGetTracePoints : ScriptAction
 {
  [ScriptPort("traceable", "The game object to get trace points for.")]
  private InputPort<GameObject> traceable = new InputPort<GameObject>();

  [ScriptPort("tracePoints", "The trace points of this game object.")]
  private OutputPort<GameObject[]> result = new OutputPort<GameObject[]>();

  protected override void OnExecuted()
  {
   Traceable t = traceable.GetValue().GetComponent<Traceable>();
   if (t != null)
   {
    result.Value = t.GetTracePoints();
   }
   else
   {
    // Without a Traceable the output is null rather than an empty array, so nodes reading it must
    // check for null.
    result.Value = null;
   }
   SetAsDone();
  }
 }
}
