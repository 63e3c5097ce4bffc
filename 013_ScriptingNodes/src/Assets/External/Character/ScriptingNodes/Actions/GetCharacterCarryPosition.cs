/*
 * Reads the carry position from the Carry component on the input character and writes it to the
 * carryPosition output port when the node runs; a missing character or a missing component logs an
 * error instead.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {

// This node gets the carry position from a Carry component.
[ScriptNode("Actions/Character/Get Character Carry Position", "Returns the average hand position.")]
internal sealed class GetCharacterCarryPosition : ScriptAction {
  protected override void OnExecuted() {
    var character = targetCharacter.GetValue();
    if (character != null) {
      var carry = character.GetComponent<Carry>();
      if (carry != null) {
        carryPosition.Value = carry.CarryPosition;
      } else {
        LogError("No Carry component available on the target character!");
      }
    } else {
      LogError("No target character set!");
    }
    // SetAsDone is reached on every path, so the graph moves on even after an error, and the
    // output then keeps whatever value it held before.
    SetAsDone();
  }

  [ScriptPort("targetCharacter", "The character to get the carry position from.")]
  private InputPort<GameObject> targetCharacter = new InputPort<GameObject>();

  [ScriptPort("carryPosition", "The returned carry position.")]
  private OutputPort<Vector3> carryPosition = new OutputPort<Vector3>();
}

} // namespace Character.ScriptingNodes.Actions
