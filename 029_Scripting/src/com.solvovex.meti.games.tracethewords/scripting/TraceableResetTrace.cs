/*
 * Script graph node that tells the input object's Traceable to reset its ongoing trace, then
 * finishes; objects without a Traceable are skipped.
 */
using CalmScript;
using UnityEngine;

namespace InputModule
{
 [ScriptNode("Actions/Input/Reset Trace", "Resets the currently ongoing tracing.")]
 sealed class TraceableResetTrace : ScriptAction
 {
  [ScriptPort("traceable", "The game object to get trace points for.")]
  private InputPort<GameObject> traceable = new InputPort<GameObject>();

  protected override void OnExecuted()
  {
   Traceable t = traceable.GetValue().GetComponent<Traceable>();
   if (t != null)
   {
    t.ResetTrace();
   }
   SetAsDone();
  }
 }
}
