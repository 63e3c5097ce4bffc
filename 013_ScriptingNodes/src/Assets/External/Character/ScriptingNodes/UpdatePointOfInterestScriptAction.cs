/*
 * Pushes the same weight, life time, fade time and override flag into every PointOfInterest
 * component on the target object and reports the largest weight those components had beforehand.
 * Each component's CurrentWeight is read before ForceValues is called on it, so the output
 * reflects the state prior to this node.
 */
using System;
using CalmScript;
using UnityEngine;

namespace Character.ScriptingNodes {

// This node sets the weight value of all Point of Interest components on the target object.
// It also outputs the largest value for weight.
[ScriptNode("Actions/Character/Update Point Of Interest", "Set a new weight on all Point of Interest components available on the target object.")]
internal sealed class UpdatePointOfInterestScriptAction : ScriptAction {
  protected override void OnExecuted() {
    var points = targetObject.GetValue().GetComponents<PointOfInterest>();
    // Starting at zero means the output is 0 when there are no components or when all weights are
    // zero or below; for example, weights 0.4 and 0.9 give 0.9.
    float largestWeight = 0.0f;
    if (points.Length > 0) {
      for (int i = 0; i < points.Length; ++i) {
        if (points[i].CurrentWeight > largestWeight) {
          largestWeight = points[i].CurrentWeight;
        }
        points[i].OverridePersonality = overridePersonality;
        points[i].ForceValues(newWeight, newLifeTime, newFadeTime);
      }
    } else {
      LogWarning(String.Format("No Point of Interest components found on object {0}.", targetObject));
    }
    // Written on every path, including the warning path, where it is 0.
    previousWeight.Value = largestWeight;
    SetAsDone();
  }

  [ScriptPort("targetObject", "Object to grab Point of Interest components from.")]
  private InputPort<GameObject> targetObject = new InputPort<GameObject>();

  [ScriptPort("newWeight", "The new weight of the Point of Interest components.")]
  private InputPort<float> newWeight = new InputPort<float>();

  [ScriptPort("newLifeTime", "The new life time of the Point of Interest components.")]
  private InputPort<float> newLifeTime = new InputPort<float>();

  [ScriptPort("newFadeTime", "The new fade time of the Point of Interest components.")]
  private InputPort<float> newFadeTime = new InputPort<float>();

  [ScriptPort("overridePersonality", "Whether for the point of interest to override the character's personality.")]
  private InputPort<bool> overridePersonality = new InputPort<bool>(false);
  
  [ScriptPort("previousWeight", "The largest float value for weight prior to executing this node.")]
  private OutputPort<float> previousWeight = new OutputPort<float>();
}

} // namespace Character.ScriptingNodes
