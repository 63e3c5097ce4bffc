/*
 * Edits the allowed-user list of the PointOfInterest component on the target object using two
 * optional arrays of characters. Removals are applied first, then additions. Each character is
 * mapped to its LookAt component, the type the PointOfInterest methods take, and characters
 * without a LookAt are skipped without any log.
 */
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes.Actions {

// This node enables or disables allowed users of a point of interest. Input
// multiple characters to either provide a list of allowed users or remove from
// an existing list.
[ScriptNode("Actions/Character/Set Point of Interest Allowed Users", "Add or remove allowed users to/from a point of interest.")]
internal sealed class SetPointOfInterestAllowedUsersScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var pointOfInterestObj = targetPointOfInterest.GetValue();
    if (pointOfInterestObj != null) {
      var pointOfInterest = pointOfInterestObj.GetComponent<PointOfInterest>();
      if (pointOfInterest != null) {
        // A null array simply skips the removal loop rather than counting as an error.
        var charsToRemove = charactersToRemove.GetValue();
        if (charsToRemove != null) {
          for (int i = 0; i < charsToRemove.Length; ++i) {
            var lookAt = charsToRemove[i].GetComponent<LookAt>();
            if (lookAt != null) {
              pointOfInterest.RemoveAllowedCharacter(lookAt);
            }
          }
        }
        
        // Running additions after removals means that for a character listed in both arrays the
        // last call is AddAllowedCharacter; with A in both lists, the calls are Remove(A) and then
        // Add(A).
        var charsToAdd = charactersToAdd.GetValue();
        if (charsToAdd != null) {
          for (int i = 0; i < charsToAdd.Length; ++i) {
            var lookAt = charsToAdd[i].GetComponent<LookAt>();
            if (lookAt != null) {
              pointOfInterest.AddAllowedCharacter(lookAt);
            }
          }
        }
      } else {
        LogError("No point of interest set!");
      }
    } else {
      LogError("No target point of interest set!");
    }
    SetAsDone();
  }

  [ScriptPort("targetPointOfInterest", "Point of interest to set allowed users for.")]
  private InputPort<GameObject> targetPointOfInterest = new InputPort<GameObject>();

  /// <summary>
  /// AllowNull on both array ports lets either one be left unconnected, so the node can be used to
  /// only add or only remove.
  /// </summary>
  [AllowNull]
  [ScriptPort("charactersToAdd", "The characters to add to the point of interest's allowed users list.")]
  private InputPort<GameObject[]> charactersToAdd = new InputPort<GameObject[]>();

  [AllowNull]
  [ScriptPort("charactersToRemove", "The characters to remove from the point of interest's allowed users list.")]
  private InputPort<GameObject[]> charactersToRemove = new InputPort<GameObject[]>();
}

} // namespace Character.ScriptingNodes.Actions
