/*
 * Forwards pointer enter, exit, down, up and click events from the Pressable on the same
 * GameObject to script event nodes. LocateNodes collects the matching node of each kind from every
 * listed ScriptComponent's current stage, and SubscribeToEvents registers this object with the
 * Pressable. Each explicit IPointerEventsSubscriber method then invokes its own list in receiver
 * order, passing the object under the pointer and the event data unchanged.
 */
using System.Collections.Generic;
using CalmScript;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule.ScriptingNodes
{
 [AddComponentMenu("SolvoVex/Input/Pointer Script Event Trigger")]
 [RequireComponent(typeof(Pressable))]
 public class PointerScriptEventTrigger : InputScriptEventTrigger, IPointerEventsSubscriber
 {
  /// <summary>
  /// One list per pointer event kind. A receiver whose stage has no node of a kind adds nothing to
  /// that list, so that event is ignored for it.
  /// </summary>
  private List<PointerEnterScriptEvent> pointerEnterEventNodes = new List<PointerEnterScriptEvent>();
  private List<PointerExitScriptEvent> pointerExitEventNodes = new List<PointerExitScriptEvent>();
  private List<PointerDownScriptEvent> pointerDownEventNodes = new List<PointerDownScriptEvent>();
  private List<PointerUpScriptEvent> pointerUpEventNodes = new List<PointerUpScriptEvent>();
  private List<PointerClickScriptEvent> pointerClickEventNodes = new List<PointerClickScriptEvent>();

  protected override bool LocateNodes()
  {
   // All five lists are cleared before refilling, so a repeated call rebuilds them rather than
   // doubling entries.
   pointerEnterEventNodes.Clear();
   pointerExitEventNodes.Clear();
   pointerDownEventNodes.Clear();
   pointerUpEventNodes.Clear();
   pointerClickEventNodes.Clear();
   // Returns false only when no receivers are listed; true does not mean any node was found.
   if (EventReceivers != null && EventReceivers.Count > 0)
   {
    for (int i = 0; i < EventReceivers.Count; ++i)
    {
     // Entries with a null component, no script or no current stage are skipped without any log.
     if (EventReceivers[i] != null && EventReceivers[i].Script != null && EventReceivers[i].Script.CurrentStage != null)
     {
      ScriptStage curStage = EventReceivers[i].Script.CurrentStage;
      PointerEnterScriptEvent pointerEnterNode = curStage.FindNodeOfType<PointerEnterScriptEvent>();
      PointerExitScriptEvent pointerExitNode = curStage.FindNodeOfType<PointerExitScriptEvent>();
      PointerDownScriptEvent pointerDownNode = curStage.FindNodeOfType<PointerDownScriptEvent>();
      PointerUpScriptEvent pointerUpNode = curStage.FindNodeOfType<PointerUpScriptEvent>();
      PointerClickScriptEvent pointerClickNode = curStage.FindNodeOfType<PointerClickScriptEvent>();
      if (pointerEnterNode != null)
      {
       pointerEnterEventNodes.Add(pointerEnterNode);
      }
      if (pointerExitNode != null)
      {
       pointerExitEventNodes.Add(pointerExitNode);
      }
      if (pointerDownNode != null)
      {
       pointerDownEventNodes.Add(pointerDownNode);
      }
      if (pointerUpNode != null)
      {
       pointerUpEventNodes.Add(pointerUpNode);
      }
      if (pointerClickNode != null)
      {
       pointerClickEventNodes.Add(pointerClickNode);
      }
     }
    }
    return true;
   }
   else
   {
    return false;
   }
  }

  protected override bool SubscribeToEvents()
  {
   // Returns the Pressable's Subscribe result, or false when the component is missing.
   Pressable p = gameObject.GetComponent<Pressable>();
   if (p)
   {
    return p.Subscribe(this);
   }
   return false;
  }

  protected override bool UnsubscribeFromEvents()
  {
   // Unsubscribing looks the Pressable up again, so it works even though no reference was kept
   // from Start.
   Pressable p = gameObject.GetComponent<Pressable>();
   if (p)
   {
    return p.Unsubscribe(this);
   }
   return false;
  }

  #region IPointerEventsSubscriber

  /// <summary>
  /// For example, with two receivers that each have an enter node, one pointer enter calls both
  /// nodes, first receiver first.
  /// </summary>
  void IPointerEventsSubscriber.OnPointerEnter(GameObject objectOnPointer, PointerEventData eventData)
  {
   for (int i = 0; i < pointerEnterEventNodes.Count; ++i)
   {
    pointerEnterEventNodes[i].Invoke(objectOnPointer, eventData);
   }
  }

  void IPointerEventsSubscriber.OnPointerExit(GameObject objectOnPointer, PointerEventData eventData)
  {
   for (int i = 0; i < pointerExitEventNodes.Count; ++i)
   {
    pointerExitEventNodes[i].Invoke(objectOnPointer, eventData);
   }
  }

  void IPointerEventsSubscriber.OnPointerDown(GameObject objectOnPointer, PointerEventData eventData)
  {
   for (int i = 0; i < pointerDownEventNodes.Count; ++i)
   {
    pointerDownEventNodes[i].Invoke(objectOnPointer, eventData);
   }
  }

  void IPointerEventsSubscriber.OnPointerUp(GameObject objectOnPointer, PointerEventData eventData)
  {
   for (int i = 0; i < pointerUpEventNodes.Count; ++i)
   {
    pointerUpEventNodes[i].Invoke(objectOnPointer, eventData);
   }
  }

  /// <summary>
  /// Click has its own node list, so a click node runs independently of the down and up nodes.
  /// </summary>
  void IPointerEventsSubscriber.OnPointerClick(GameObject objectOnPointer, PointerEventData eventData)
  {
   for (int i = 0; i < pointerClickEventNodes.Count; ++i)
   {
    pointerClickEventNodes[i].Invoke(objectOnPointer, eventData);
   }
  }

  #endregion
 }
}
