/*
 * A script action that writes the dragOffset input into the DragOffset of the Draggable on the
 * given GameObject. A missing object or missing component logs an error and changes nothing.
 */
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [ScriptNode("Actions/Input/Draggable Set Drag Offset", "Sets the current offset between the transform.position and pointer position on the object when dragging.")]
 sealed class DraggableSetDragOffsetScriptAction : ScriptAction
 {
  [ScriptPort("draggable", "The game object to get drag offset from.")]
  private InputPort<GameObject> draggable = new InputPort<GameObject>();

  [ScriptPort("dragOffset", "The current offset between the transform.position and pointer position on the object when dragging.")]
  private InputPort<Vector3> dragOffset = new InputPort<Vector3>();
  
  protected override void OnExecuted()
  {
   GameObject go = draggable.GetValue();
   if (go != null)
   {
    Draggable d = go.GetComponent<Draggable>();
    if (d != null)
    {
     // The input is read only after both checks pass, so on an error path it is never read.
     d.DragOffset = dragOffset.GetValue();
    }
    else
    {
     LogError("No Draggable component found on GameObject!");
    }
   }
   else
   {
    LogError("No Draggable GameObject set!");
   }
   // Called on every path, so a failed set does not stop the script from moving on.
   SetAsDone();
  }
 }
}
