/*
 * Forwards drag and hover events from the Draggable on the same GameObject to script event nodes.
 * At Start the base class calls LocateNodes, which gathers the matching node from each listed
 * ScriptComponent's current stage. It then calls SubscribeToEvents, which registers this object
 * with the Draggable. From then on, the Draggable's callbacks reach the explicit
 * IDragEventsSubscriber methods, and each of those invokes its collected nodes in receiver order,
 * passing the arguments through unchanged.
 */
using System.Collections.Generic;
using CalmScript;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule.ScriptingNodes
{
 [AddComponentMenu("SolvoVex/Input/Drag Script Event Trigger")]
 [RequireComponent(typeof(Draggable))]
 public class DragScriptEventTrigger : InputScriptEventTrigger, IDragEventsSubscriber
 {
  /// <summary>
  /// Each list holds at most one node per receiver entry. A ScriptComponent listed twice adds its
  /// node twice, so that node runs twice per event.
  /// </summary>
  private List<BeginDragScriptEvent> beginScriptEventNodes = new List<BeginDragScriptEvent>();
  private List<DragScriptEvent> dragScriptEventNodes = new List<DragScriptEvent>();
  private List<EndDragScriptEvent> endScriptEventNodes = new List<EndDragScriptEvent>();
  private List<HoverEnterScriptEvent> hoverEnterScriptEventNodes = new List<HoverEnterScriptEvent>();
  private List<HoverExitScriptEvent> hoverExitScriptEventNodes = new List<HoverExitScriptEvent>();

  protected override bool LocateNodes()
  {
   // Clearing first makes a repeated call rebuild the lists rather than append duplicates.
   beginScriptEventNodes.Clear();
   dragScriptEventNodes.Clear();
   endScriptEventNodes.Clear();
   hoverEnterScriptEventNodes.Clear();
   hoverExitScriptEventNodes.Clear();
   // Returns true whenever receivers are listed, even if no stage held a matching node. With a
   // null or empty list it returns false and leaves every list empty, so every callback does
   // nothing.
   if (EventReceivers != null && EventReceivers.Count > 0)
   {
    for (int i = 0; i < EventReceivers.Count; ++i)
    {
     // Entries with no script or no current stage are skipped without any log.
     if (EventReceivers[i] != null && EventReceivers[i].Script != null && EventReceivers[i].Script.CurrentStage != null)
     {
      ScriptStage curStage = EventReceivers[i].Script.CurrentStage;
      BeginDragScriptEvent beginDragNode = curStage.FindNodeOfType<BeginDragScriptEvent>();
      DragScriptEvent dragNode = curStage.FindNodeOfType<DragScriptEvent>();
      EndDragScriptEvent endDragNode = curStage.FindNodeOfType<EndDragScriptEvent>();
      HoverEnterScriptEvent hoverEnterNode = curStage.FindNodeOfType<HoverEnterScriptEvent>();
      HoverExitScriptEvent hoverExitNode = curStage.FindNodeOfType<HoverExitScriptEvent>();
      if (beginDragNode != null)
      {
       beginScriptEventNodes.Add(beginDragNode);
      }
      if (dragNode != null)
      {
       dragScriptEventNodes.Add(dragNode);
      }
      if (endDragNode != null)
      {
       endScriptEventNodes.Add(endDragNode);
      }
      if (hoverEnterNode != null)
      {
       hoverEnterScriptEventNodes.Add(hoverEnterNode);
      }
      if (hoverExitNode != null)
      {
       hoverExitScriptEventNodes.Add(hoverExitNode);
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
   // Returns the Draggable's own Subscribe result, or false when no Draggable is present.
   Draggable d = gameObject.GetComponent<Draggable>();
   if (d)
   {
    return d.Subscribe(this);
   }
   return false;
  }

  protected override bool UnsubscribeFromEvents()
  {
   Draggable d = gameObject.GetComponent<Draggable>();
   if (d)
   {
    return d.Unsubscribe(this);
   }
   return false;
  }

  #region IDragEventsSubscriber

  /// <summary>
  /// Callbacks use the nodes found when LocateNodes last ran. A stage that becomes current later is
  /// not reached until the lists are rebuilt.
  /// </summary>
  void IDragEventsSubscriber.OnBeginDrag(GameObject draggedObject, PointerEventData eventData)
  {
   for (int i = 0; i < beginScriptEventNodes.Count; ++i)
   {
    beginScriptEventNodes[i].Invoke(draggedObject, eventData);
   }
  }

  void IDragEventsSubscriber.OnDrag(GameObject draggedObject, PointerEventData eventData)
  {
   for (int i = 0; i < dragScriptEventNodes.Count; ++i)
   {
    dragScriptEventNodes[i].Invoke(draggedObject, eventData);
   }
  }

  void IDragEventsSubscriber.OnEndDrag(GameObject draggedObject, GameObject droppedOnObject, PointerEventData eventData)
  {
   for (int i = 0; i < endScriptEventNodes.Count; ++i)
   {
    endScriptEventNodes[i].Invoke(draggedObject, droppedOnObject, eventData);
   }
  }

  void IDragEventsSubscriber.OnHoverEnter(GameObject held, GameObject hoveredOver)
  {
   for (int i = 0; i < hoverEnterScriptEventNodes.Count; ++i)
   {
    hoverEnterScriptEventNodes[i].Invoke(held, hoveredOver);
   }
  }

  void IDragEventsSubscriber.OnHoverExit(GameObject held, GameObject hoveredOver)
  {
   for (int i = 0; i < hoverExitScriptEventNodes.Count; ++i)
   {
    hoverExitScriptEventNodes[i].Invoke(held, hoveredOver);
   }
  }

  #endregion
 }
}
