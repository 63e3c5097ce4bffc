/*
 * Forwards the responseType input to TriggerResponse on the ResponseListener component of the
 * target character. If the character or that component is missing, an error is logged and nothing
 * is triggered; the node is marked done in every case.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {

// This node triggers a response on a target character.
[ScriptNode("Actions/Character/Trigger Character Response", "Triggers the given response type on a character.")]
internal sealed class TriggerCharacterResponseScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var character = targetCharacter.GetValue();
    if (character != null) {
      var responseListener = character.GetComponent<ResponseListener>();
      if (responseListener != null) {
        // responseType is read at execution time, so whatever value is connected at that moment is
        // the one passed on.
        responseListener.TriggerResponse(responseType.GetValue());
      } else {
        LogError("No ResponseListener component available on the target character!");
      }
    } else {
      LogError("No GameObject set!");
    }
    SetAsDone();
  }

  [ScriptPort("targetCharacter", "The character to trigger a response on.")]
  private InputPort<GameObject> targetCharacter = new InputPort<GameObject>();

  [ScriptPort("responseType", "The response type to trigger.")]
  private InputPort<ResponseType> responseType = new InputPort<ResponseType>();
}

} // namespace Character.ScriptingNodes.Actions
