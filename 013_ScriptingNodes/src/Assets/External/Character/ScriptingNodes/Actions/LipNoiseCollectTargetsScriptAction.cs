/*
 * Calls CollectTargets on the LipNoise component of the given root object when the node executes;
 * the node has no output and logs an error if the object or the component is missing.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {

// This node collects noise targets for a LipNoise component.
[ScriptNode("Actions/Character/Lip Noise Collect Targets", "Collects noise targets for a LipNoise component.")]
internal sealed class LipNoiseCollectTargetsScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var characterRootObject = characterRoot.GetValue();
    if (characterRootObject != null) {
      // GetComponent looks only on the root object itself, so a LipNoise placed on a child is not
      // found and the error branch runs.
      var lipNoise = characterRootObject.GetComponent<LipNoise>();
      if (lipNoise != null) {
        lipNoise.CollectTargets();
      } else {
        LogError("No LipNoise component available on the target character root!");
      }
    } else {
      LogError("No target object set!");
    }
    // Marking the node done on error paths too lets the graph continue after a logged error.
    SetAsDone();
  }

  [ScriptPort("characterRoot", "The lip noise component you want to trigger.")]
  private InputPort<GameObject> characterRoot = new InputPort<GameObject>();
}

} // namespace Character.ScriptingNodes.Actions
