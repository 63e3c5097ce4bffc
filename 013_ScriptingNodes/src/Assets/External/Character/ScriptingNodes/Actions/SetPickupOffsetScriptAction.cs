/*
 * Writes the localOffset input into the Offset of the Pickup component on the target object,
 * logging an error if the object or its Pickup component is absent; the node has no output and is
 * marked done either way.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {
// This node sets a pickup's hand offset.
[ScriptNode("Actions/Character/Set Pickup Offset", "Sets a pickup's local hand offset.")]
internal sealed class SetPickupOffsetScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var pickupObj = targetPickup.GetValue();
    // The null check must come first because GetComponent cannot be called on a null GameObject
    // reference.
    if (pickupObj != null) {
      var pickup = pickupObj.GetComponent<Pickup>();
      if (pickup != null) {
        pickup.Offset = localOffset;
      } else {
        LogError("No Pickup component available on the target character!");
      }
    } else {
      LogError("No target character set!");
    }
    SetAsDone();
  }

  [ScriptPort("targetPickup", "The pickup which's offset is set.")]
  private InputPort<GameObject> targetPickup = new InputPort<GameObject>();

  [ScriptPort("localOffset", "The hand offset to apply.")]
  private InputPort<Vector3> localOffset = new InputPort<Vector3>();
}

} // namespace Character.ScriptingNodes.Actions
