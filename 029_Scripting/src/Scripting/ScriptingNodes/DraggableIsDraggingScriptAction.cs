/*
 * Script graph branch node that takes the true path only when the input object has a Draggable
 * that is currently dragging, and the false path in every other case.
 */
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [ScriptNode("Actions/Input/Draggable Is Dragging", "Returns true if the given object is currently being dragged, false if not or if the object has no Draggable component.")]
 sealed class DraggableIsDraggingScriptAction : BranchScriptAction
 {
  [ScriptPort("draggable", "The game object to ask if it's currently being dragged.")]
  private InputPort<GameObject> draggable = new InputPort<GameObject>();

  protected override void OnExecuted()
  {
   Draggable d = draggable.GetValue().GetComponent<Draggable>();
   if (d != null)
   {
    if (d.IsDragging)
    {
     ExecuteOnTrue();
    }
    else
    {
     ExecuteOnFalse();
    }
   }
   else
   {
    // A missing Draggable component is treated the same as not dragging.
    ExecuteOnFalse();
   }
  }
 }
}
