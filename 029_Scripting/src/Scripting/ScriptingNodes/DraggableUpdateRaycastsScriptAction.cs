/*
 * Script graph node that refreshes the input object's Draggable raycasts on demand, for cases
 * where the object is not moving.
 */
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [ScriptNode("Actions/Input/Update Draggable Raycasts", "Updates the Draggable's raycasts. Use when an update is needed when the Draggable object isn't moving.")]
 sealed class DraggableUpdateRaycastsScriptAction : ScriptAction
 {
  [ScriptPort("draggable", "The game object to update.")]
  private InputPort<GameObject> draggable = new InputPort<GameObject>();
  
  protected override void OnExecuted()
  {
   Draggable d = draggable.GetValue().GetComponent<Draggable>();
   if (d != null)
   {
    d.UpdateRaycasts();
   }
   // The node finishes whether or not a Draggable was found.
   SetAsDone();
  }
 }
}
