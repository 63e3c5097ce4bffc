/*
 * Base for input triggers: at Start it locates nodes in the receivers' current stages, then
 * subscribes; on destroy it unsubscribes.
 */
using System.Collections.Generic;
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 public abstract class InputScriptEventTrigger : MonoBehaviour
 {
  [Tooltip("The script components to send events to.")]
  [SerializeField]
  internal List<ScriptComponent> EventReceivers = null;

  protected abstract bool LocateNodes();

  protected abstract bool SubscribeToEvents();

  protected abstract bool UnsubscribeFromEvents();

  /// <summary>
  /// Locating must come first so the lists are filled before events arrive; both results are
  /// ignored.
  /// </summary>
  private void Start()
  {
   LocateNodes();
   SubscribeToEvents();
  }

  private void OnDestroy()
  {
   UnsubscribeFromEvents();
  }
 }
}
