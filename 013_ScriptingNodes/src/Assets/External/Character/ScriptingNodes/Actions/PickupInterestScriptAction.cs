/*
 * Sets or clears the pickup that a character's Carry component is interested in. The node resolves
 * four things in order (the character, its Carry, the pickup object, and its Pickup) and logs an
 * error for the first one missing. Only when all four are found does it call AssignPickup, passing
 * null when lostInterest is true and the pickup otherwise.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {

// This node assigns or removes interest of a target character in a target
// pickup.
[ScriptNode("Actions/Character/Trigger Pickup Interest", "Tells a character to assign or lose interest in a given pickup.")]
internal sealed class PickupInterestScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var character = targetCharacter.GetValue();
    if (character != null) {
      var carry = character.GetComponent<Carry>();
      if (carry != null) {
        var pickupObj = targetPickup.GetValue();
        if (pickupObj != null) {
          var pickup = pickupObj.GetComponent<Pickup>();
          if (pickup != null) {
            // Clearing hands AssignPickup null rather than the given pickup, so here the pickup
            // input serves only to pass the checks above; it must still carry a Pickup component
            // for this branch to run.
            if (lostInterest.GetValue()) {
              carry.AssignPickup(null);
            } else {
              carry.AssignPickup(pickup);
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

  [ScriptPort("targetCharacter", "The character that should assign or lose interest.")]
  private InputPort<GameObject> targetCharacter = new InputPort<GameObject>();

  [ScriptPort("targetPickup", "The pickup to manipulate.")]
  private InputPort<GameObject> targetPickup = new InputPort<GameObject>();

  /// <summary>
  /// Defaults to false, so leaving the port unconnected means assigning interest.
  /// </summary>
  [ScriptPort("lostInterest", "If true, the character will lose intereset in the given pickup. Otherwise, it should assign interest.")]
  private InputPort<bool> lostInterest = new InputPort<bool>(false);
}

} // namespace Character.ScriptingNodes.Actions
