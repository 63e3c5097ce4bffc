/*
 * Extends the draw trigger so that one component delivers draw events from the Drawable and trace
 * events from the Traceable. Each override first runs the base step and then repeats the same
 * pattern for six trace node kinds. A trace callback from the Traceable invokes its list in
 * receiver order, passing its arguments unchanged. As in the base, nodes come from the stage that
 * was current when LocateNodes ran.
 */
using System.Collections.Generic;
using CalmScript;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
 [AddComponentMenu("SolvoVex/Input/Trace Script Event Trigger")]
 [RequireComponent(typeof(Traceable))]
 public class TraceScriptEventTrigger : DrawScriptEventTrigger, ITraceEventsSubscriber
 {
  /// <summary>
  /// Each list holds at most one node per receiver entry; a receiver listed twice makes its node
  /// run twice per event.
  /// </summary>
  private List<TracePointHitScriptEvent> tracePointHitScriptEventNodes = new List<TracePointHitScriptEvent>();
  private List<TraceSuccessScriptEvent> successScriptEventNodes = new List<TraceSuccessScriptEvent>();
  private List<TraceGroupDoneScriptEvent> groupDoneScriptEventNodes = new List<TraceGroupDoneScriptEvent>();
  private List<TracePointIsTraceableScriptEvent> tracePointIsTraceableEventNodes = new List<TracePointIsTraceableScriptEvent>();
  private List<TraceFailScriptEvent> failScriptEventNodes = new List<TraceFailScriptEvent>();
  private List<TraceEndScriptEvent> traceEndScriptEventNodes = new List<TraceEndScriptEvent>();

  protected override bool LocateNodes()
  {
   // The base call fills the draw lists, and its result is discarded. This method's return uses
   // the same receiver check, so the two results agree.
   base.LocateNodes();
   tracePointHitScriptEventNodes.Clear();
   successScriptEventNodes.Clear();
   groupDoneScriptEventNodes.Clear();
   tracePointIsTraceableEventNodes.Clear();
   failScriptEventNodes.Clear();
   traceEndScriptEventNodes.Clear();
   // With no receivers, both the draw lists and these trace lists are left empty and the method
   // returns false.
   if (EventReceivers != null && EventReceivers.Count > 0)
   {
    for (int i = 0; i < EventReceivers.Count; ++i)
    {
     if (EventReceivers[i] != null && EventReceivers[i].Script != null && EventReceivers[i].Script.CurrentStage != null)
     {
      ScriptStage curStage = EventReceivers[i].Script.CurrentStage;
      TracePointHitScriptEvent tracePointHitNode = curStage.FindNodeOfType<TracePointHitScriptEvent>();
      TraceSuccessScriptEvent successNode = curStage.FindNodeOfType<TraceSuccessScriptEvent>();
      TraceGroupDoneScriptEvent groupDoneNode = curStage.FindNodeOfType<TraceGroupDoneScriptEvent>();
      TracePointIsTraceableScriptEvent pointIsTraceableNode = curStage.FindNodeOfType<TracePointIsTraceableScriptEvent>();
      TraceFailScriptEvent failNode = curStage.FindNodeOfType<TraceFailScriptEvent>();
      TraceEndScriptEvent endNode = curStage.FindNodeOfType<TraceEndScriptEvent>();
      if (tracePointHitNode != null)
      {
       tracePointHitScriptEventNodes.Add(tracePointHitNode);
      }
      if (successNode != null)
      {
       successScriptEventNodes.Add(successNode);
      }
      if (groupDoneNode != null)
      {
       groupDoneScriptEventNodes.Add(groupDoneNode);
      }
      if (pointIsTraceableNode != null)
      {
       tracePointIsTraceableEventNodes.Add(pointIsTraceableNode);
      }
      if (failNode != null)
      {
       failScriptEventNodes.Add(failNode);
      }
      if (endNode != null)
      {
       traceEndScriptEventNodes.Add(endNode);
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
   // The Drawable subscription result is ignored. The return reflects only the Traceable: for
   // example, if the Drawable fails but the Traceable succeeds, the result is still true.
   base.SubscribeToEvents();
   Traceable t = gameObject.GetComponent<Traceable>();
   if (t)
   {
    return t.Subscribe(this);
   }
   return false;
  }

  protected override bool UnsubscribeFromEvents()
  {
   // Unsubscribes from the Drawable first and then the Traceable, mirroring the order used when
   // subscribing.
   base.UnsubscribeFromEvents();
   Traceable t = gameObject.GetComponent<Traceable>();
   if (t)
   {
    return t.Unsubscribe(this);
   }
   return false;
  }

  #region ITraceEventsSubscriber

  /// <summary>
  /// Each node gets the traced object, the point just hit and the next expected point, unchanged.
  /// </summary>
  void ITraceEventsSubscriber.OnTracePointHit(GameObject tracedOnObject, GameObject tracePoint, GameObject nextExpectedTracePoint)
  {
   for (int i = 0; i < tracePointHitScriptEventNodes.Count; ++i)
   {
    tracePointHitScriptEventNodes[i].Invoke(tracedOnObject, tracePoint, nextExpectedTracePoint);
   }
  }

  void ITraceEventsSubscriber.OnSuccess(GameObject tracedOnObject)
  {
   for (int i = 0; i < successScriptEventNodes.Count; ++i)
   {
    successScriptEventNodes[i].Invoke(tracedOnObject);
   }
  }

  void ITraceEventsSubscriber.OnTraceGroupDone(GameObject tracedOnObject, GameObject traceGroup)
  {
   for (int i = 0; i < groupDoneScriptEventNodes.Count; ++i)
   {
    groupDoneScriptEventNodes[i].Invoke(tracedOnObject, traceGroup);
   }
  }

  /// <summary>
  /// This event carries no traced-on object; nodes receive only the point and its enabled flag.
  /// </summary>
  void ITraceEventsSubscriber.OnTracePointIsTraceable(GameObject tracePoint, bool enabled)
  {
   for (int i = 0; i < tracePointIsTraceableEventNodes.Count; ++i)
   {
    tracePointIsTraceableEventNodes[i].Invoke(tracePoint, enabled);
   }
  }

  void ITraceEventsSubscriber.OnFail(GameObject tracedOnObject)
  {
   for (int i = 0; i < failScriptEventNodes.Count; ++i)
   {
    failScriptEventNodes[i].Invoke(tracedOnObject);
   }
  }

  /// <summary>
  /// The end cause is passed straight through, so nodes can branch on why the trace ended.
  /// </summary>
  void ITraceEventsSubscriber.OnTraceEnd(GameObject tracedOnObject, Traceable.TraceEndEventCause cause)
  {
   for (int i = 0; i < traceEndScriptEventNodes.Count; ++i)
   {
    traceEndScriptEventNodes[i].Invoke(tracedOnObject, cause);
   }
  }

  #endregion
 }
}
