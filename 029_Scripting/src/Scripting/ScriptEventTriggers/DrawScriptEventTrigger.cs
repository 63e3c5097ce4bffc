/*
 * Forwards begin, ongoing and end draw events from the Drawable on the same GameObject to script
 * event nodes. LocateNodes collects the matching node from each receiver's current stage, and
 * SubscribeToEvents registers this object with the Drawable. Each explicit IDrawEventsSubscriber
 * method then invokes its collected nodes in receiver order.
 */
using System.Collections.Generic;
using CalmScript;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule.ScriptingNodes
{
 [AddComponentMenu("SolvoVex/Input/Draw Script Event Trigger")]
 [RequireComponent(typeof(Drawable))]
 public class DrawScriptEventTrigger : InputScriptEventTrigger, IDrawEventsSubscriber
 {
  /// <summary>
  /// Each list is filled by LocateNodes with at most one node per receiver entry; duplicate
  /// receiver entries add the same node again.
  /// </summary>
  private List<BeginDrawScriptEvent> beginScriptEventNodes = new List<BeginDrawScriptEvent>();
  private List<DrawScriptEvent> drawScriptEventNodes = new List<DrawScriptEvent>();
  private List<EndDrawScriptEvent> endScriptEventNodes = new List<EndDrawScriptEvent>();

  protected override bool LocateNodes()
  {
   beginScriptEventNodes.Clear();
   drawScriptEventNodes.Clear();
   endScriptEventNodes.Clear();
   // Returns false only when no receivers are listed; true does not mean any node was found.
   if (EventReceivers != null && EventReceivers.Count > 0)
   {
    for (int i = 0; i < EventReceivers.Count; ++i)
    {
     if (EventReceivers[i] != null && EventReceivers[i].Script != null && EventReceivers[i].Script.CurrentStage != null)
     {
      ScriptStage curStage = EventReceivers[i].Script.CurrentStage;
      BeginDrawScriptEvent beginDrawNode = curStage.FindNodeOfType<BeginDrawScriptEvent>();
      DrawScriptEvent drawNode = curStage.FindNodeOfType<DrawScriptEvent>();
      EndDrawScriptEvent endDrawNode = curStage.FindNodeOfType<EndDrawScriptEvent>();
      if (beginDrawNode != null)
      {
       beginScriptEventNodes.Add(beginDrawNode);
      }
      if (drawNode != null)
      {
       drawScriptEventNodes.Add(drawNode);
      }
      if (endDrawNode != null)
      {
       endScriptEventNodes.Add(endDrawNode);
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

  /// <summary>
  /// TraceScriptEventTrigger calls this before subscribing to its Traceable and ignores the result
  /// returned here.
  /// </summary>
  protected override bool SubscribeToEvents()
  {
   Drawable d = gameObject.GetComponent<Drawable>();
   if (d)
   {
    return d.Subscribe(this);
   }
   return false;
  }

  protected override bool UnsubscribeFromEvents()
  {
   Drawable d = gameObject.GetComponent<Drawable>();
   if (d)
   {
    return d.Unsubscribe(this);
   }
   return false;
  }

  #region IDrawEventsSubscriber

  /// <summary>
  /// Every draw callback hands the same drawnOnObject and event data to each node; an empty list
  /// makes it a no-op.
  /// </summary>
  void IDrawEventsSubscriber.OnBeginDraw(GameObject drawnOnObject, PointerEventData eventData)
  {
   for (int i = 0; i < beginScriptEventNodes.Count; ++i)
   {
    beginScriptEventNodes[i].Invoke(drawnOnObject, eventData);
   }
  }

  void IDrawEventsSubscriber.OnDraw(GameObject drawnOnObject, PointerEventData eventData)
  {
   for (int i = 0; i < drawScriptEventNodes.Count; ++i)
   {
    drawScriptEventNodes[i].Invoke(drawnOnObject, eventData);
   }
  }

  void IDrawEventsSubscriber.OnEndDraw(GameObject drawnOnObject, PointerEventData eventData)
  {
   for (int i = 0; i < endScriptEventNodes.Count; ++i)
   {
    endScriptEventNodes[i].Invoke(drawnOnObject, eventData);
   }
  }

  #endregion
 }
}
