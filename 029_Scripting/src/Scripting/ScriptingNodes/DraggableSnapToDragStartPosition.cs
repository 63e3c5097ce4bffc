/*
 * Script graph node that moves the input object's Draggable back to where its latest drag began,
 * then finishes.
 */
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [ScriptNode("Actions/Input/Snap Draggable To Drag Start", "Snaps the Draggable object back to the position where the latest drag was begun.")]
 sealed class DraggableSnapToDragStartPosition : ScriptAction
 {
  [ScriptPort("draggable", "The game object to snap back to its latest begin drag position.")]
  private InputPort<GameObject> draggable = new InputPort<GameObject>();
  
  protected override void OnExecuted()
  {
   Draggable d = draggable.GetValue().GetComponent<Draggable>();
   if (d != null)
   {
    d.SnapToDragStartPosition();
   }
   // The node finishes even when no Draggable was found, so the graph continues without a snap.
   SetAsDone();
  }
 }
}
