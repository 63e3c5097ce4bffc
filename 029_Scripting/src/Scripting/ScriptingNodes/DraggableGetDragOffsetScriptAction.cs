/*
 * A script action that copies the DragOffset of the Draggable on the GameObject given by the
 * draggable input into the dragOffset output. A missing object or missing component logs an error
 * instead.
 */
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [ScriptNode("Actions/Input/Draggable Get Drag Offset", "Gets the current offset between the transform.position and pointer position on the object when dragging.")]
 sealed class DraggableGetDragOffsetScriptAction : ScriptAction
 {
  [ScriptPort("draggable", "The game object to get drag offset from.")]
  private InputPort<GameObject> draggable = new InputPort<GameObject>();

  [ScriptPort("dragOffset", "The current offset between the transform.position and pointer position on the object when dragging.")]
  private OutputPort<Vector3> dragOffset = new OutputPort<Vector3>();
  
  protected override void OnExecuted()
  {
   GameObject go = draggable.GetValue();
   if (go != null)
   {
    Draggable d = go.GetComponent<Draggable>();
    if (d != null)
    {
     // On either error path this output is not assigned during this run.
     dragOffset.Value = d.DragOffset;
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
   // Runs on every path, so the script continues even after an error was logged.
   SetAsDone();
  }
 }
}
