/*
 * Script graph node that finds the Draggable component on the input object, asks it to drop, and
 * writes the outcome of Drop to the result port before finishing.
 */
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [ScriptNode("Actions/Input/Drop Draggable", "Drops the dragged object at its' current position.")]
 sealed class DraggableDropScriptAction : ScriptAction
 {
  [ScriptPort("draggable", "The game object to drop.")]
  private InputPort<GameObject> draggable = new InputPort<GameObject>();

  [ScriptPort("result", "If a drop action was successfully performed or not.")]
  private OutputPort<bool> result = new OutputPort<bool>();
  
  protected override void OnExecuted()
  {
   Draggable d = draggable.GetValue().GetComponent<Draggable>();
   if (d != null)
   {
    result.Value = d.Drop();
   }
   else
   {
    // An object with no Draggable component had nothing to drop, so the node reports false.
    result.Value = false;
   }
   SetAsDone();
  }
 }
}
