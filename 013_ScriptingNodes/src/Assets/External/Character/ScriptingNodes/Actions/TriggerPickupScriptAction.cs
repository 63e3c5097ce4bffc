/*
 * Makes a character pick up or drop a pickup. After resolving the character's Carry component and
 * the target's Pickup component, and logging an error for the first one missing, it either calls
 * Drop on the pickup or ForcePickup on the Carry, depending on the drop input.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {

// This node tells a character to pick up or drop a target pickup.
[ScriptNode("Actions/Character/Trigger Pickup", "Tells a character to pick up or drop the provided pickup.")]
internal sealed class TriggerPickupScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var character = targetCharacter.GetValue();
    if (character != null) {
      var carry = character.GetComponent<Carry>();
      if (carry != null) {
        var pickupObj = targetPickup.GetValue();
        if (pickupObj != null) {
          var pickup = pickupObj.GetComponent<Pickup>();
          if (pickup != null) {
            // Dropping goes through the Pickup itself rather than the Carry, yet a Carry on the
            // character is still required to reach this branch.
            if (drop.GetValue()) {
              pickup.Drop();
            } else {
              carry.ForcePickup(pickup);
            }
          } else {
            LogError("No Pickup component available on the target pickup!");
          }
        } else {
          LogError("No target pickup set!");
        }
      } else {
        LogError("No Carry component available on the target character!");
      }
    } else {
      LogError("No target character set!");
    }
    SetAsDone();
  }

  [ScriptPort("targetCharacter", "The character that should pick up or drop the pickup.")]
  private InputPort<GameObject> targetCharacter = new InputPort<GameObject>();

  [ScriptPort("targetPickup", "The pickup to manipulate.")]
  private InputPort<GameObject> targetPickup = new InputPort<GameObject>();

  /// <summary>
  /// Defaults to false, so an unconnected drop port makes the character pick the item up.
  /// </summary>
  [ScriptPort("drop", "If true, the pickup will be dropped. Otherwise, it will be picked up.")]
  private InputPort<bool> drop = new InputPort<bool>(false);
}

} // namespace Character.ScriptingNodes.Actions
