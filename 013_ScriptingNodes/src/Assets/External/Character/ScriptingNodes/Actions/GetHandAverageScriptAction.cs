/*
 * Copies HandAverage from the Carry component on the input character to the handAverage output
 * port, logging an error when the character or its Carry component is absent.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {

// This node gets the hand average from a Carry component.
[ScriptNode("Actions/Character/Get Hand Average", "Returns the average hand position.")]
internal sealed class GetHandAverageScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var character = targetCharacter.GetValue();
    if (character != null) {
      var carry = character.GetComponent<Carry>();
      if (carry != null) {
        // Only this branch writes the output; both error branches leave it unchanged but still
        // fall through to SetAsDone below.
        handAverage.Value = carry.HandAverage;
      } else {
        LogError("No Carry component available on the target character!");
      }
    } else {
      LogError("No target character set!");
    }
    SetAsDone();
  }

  [ScriptPort("targetCharacter", "The character to get the carry position from.")]
  private InputPort<GameObject> targetCharacter = new InputPort<GameObject>();

  [ScriptPort("handAverage", "The returned hand average.")]
  private OutputPort<Vector3> handAverage = new OutputPort<Vector3>();
}

} // namespace Character.ScriptingNodes.Actions
