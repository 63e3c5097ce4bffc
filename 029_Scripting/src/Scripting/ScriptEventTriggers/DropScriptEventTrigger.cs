/*
 * Forwards drop, lift and hover events from the Droppable on the same GameObject to script event
 * nodes. At Start, LocateNodes gathers the matching node from each listed ScriptComponent's
 * current stage, and SubscribeToEvents registers this object with the Droppable. Each explicit
 * IDroppedOnEventsSubscriber method then invokes its collected nodes in receiver order with the
 * two GameObjects it received.
 */
using System.Collections.Generic;
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [AddComponentMenu("SolvoVex/Input/Drop Script Event Trigger")]
 [RequireComponent(typeof(Droppable))]
 public class DropScriptEventTrigger : InputScriptEventTrigger, IDroppedOnEventsSubscriber
 {
  /// <summary>
  /// Each list holds at most one node per receiver entry, found in the stage that was current when
  /// LocateNodes ran.
  /// </summary>
  private List<DroppedOnScriptEvent> droppedOnEventNodes = new List<DroppedOnScriptEvent>();
  private List<LiftedFromScriptEvent> liftedFromEventNodes = new List<LiftedFromScriptEvent>();
  private List<HoverEnterScriptEvent> hoverEnterEventNodes = new List<HoverEnterScriptEvent>();
  private List<HoverExitScriptEvent> hoverExitEventNodes = new List<HoverExitScriptEvent>();

  protected override bool LocateNodes()
  {
   droppedOnEventNodes.Clear();
   liftedFromEventNodes.Clear();
   hoverEnterEventNodes.Clear();
   hoverExitEventNodes.Clear();
   // Returns false only for a null or empty receiver list, and in that case every list is left
   // empty.
   if (EventReceivers != null && EventReceivers.Count > 0)
   {
    for (int i = 0; i < EventReceivers.Count; ++i)
    {
     if (EventReceivers[i] != null && EventReceivers[i].Script != null && EventReceivers[i].Script.CurrentStage != null)
     {
      ScriptStage curStage = EventReceivers[i].Script.CurrentStage;
      DroppedOnScriptEvent droppedNode = curStage.FindNodeOfType<DroppedOnScriptEvent>();
      LiftedFromScriptEvent liftedNode = curStage.FindNodeOfType<LiftedFromScriptEvent>();
      HoverEnterScriptEvent hoverEnterNode = curStage.FindNodeOfType<HoverEnterScriptEvent>();
      HoverExitScriptEvent hoverExitNode = curStage.FindNodeOfType<HoverExitScriptEvent>();
      if (droppedNode != null)
      {
       droppedOnEventNodes.Add(droppedNode);
      }
      if (liftedNode != null)
      {
       liftedFromEventNodes.Add(liftedNode);
      }
      if (hoverEnterNode != null)
      {
       hoverEnterEventNodes.Add(hoverEnterNode);
      }
      if (hoverExitNode != null)
      {
       hoverExitEventNodes.Add(hoverExitNode);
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
   // Returns the Droppable's Subscribe result, or false when no Droppable is found.
   Droppable d = gameObject.GetComponent<Droppable>();
   if (d)
   {
    return d.Subscribe(this);
   }
   return false;
  }

  protected override bool UnsubscribeFromEvents()
  {
   Droppable d = gameObject.GetComponent<Droppable>();
   if (d)
   {
    return d.Unsubscribe(this);
   }
   return false;
  }

  #region IDroppedOnEventsSubscriber

  /// <summary>
  /// Nodes receive the dropped object first and the object it landed on second.
  /// </summary>
  void IDroppedOnEventsSubscriber.OnDroppedOn(GameObject dropped, GameObject droppedOn)
  {
   for (int i = 0; i < droppedOnEventNodes.Count; ++i)
   {
    droppedOnEventNodes[i].Invoke(dropped, droppedOn);
   }
  }

  void IDroppedOnEventsSubscriber.OnLiftedFrom(GameObject lifted, GameObject liftedFrom)
  {
   for (int i = 0; i < liftedFromEventNodes.Count; ++i)
   {
    liftedFromEventNodes[i].Invoke(lifted, liftedFrom);
   }
  }

  /// <summary>
  /// These hover handlers feed the same HoverEnterScriptEvent and HoverExitScriptEvent node types
  /// as the drag trigger. A ScriptComponent listed by both triggers therefore gets hover events
  /// from each source.
  /// </summary>
  void IDroppedOnEventsSubscriber.OnHoverEnter(GameObject held, GameObject hoveredOver)
  {
   for (int i = 0; i < hoverEnterEventNodes.Count; ++i)
   {
    hoverEnterEventNodes[i].Invoke(held, hoveredOver);
   }
  }

  void IDroppedOnEventsSubscriber.OnHoverExit(GameObject held, GameObject hoveredOver)
  {
   for (int i = 0; i < hoverExitEventNodes.Count; ++i)
   {
    hoverExitEventNodes[i].Invoke(held, hoveredOver);
   }
  }
  #endregion
 }
}
