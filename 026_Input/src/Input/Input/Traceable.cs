/*
 * Runs a sequence of trace groups in which only the current group's points can be traced, and
 * reports progress to TraceEventManager and to local subscribers. Start calls Refresh, which
 * collects the child TraceGroup components and resets the trace. TracePoint and TraceGroup then
 * call back into OnPointerDown, OnTracePointHit and OnTraceGroupDone. Each finished group is
 * locked and the next one unlocked, until the index passes the last group and IsCompleted is set.
 * IsTraceable changes of points are queued and delivered one per frame from Update.
 */
namespace InputModule
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Player input via a unified interface for keyboard, game controllers, mouse cursor, and touch.
    /// Works seamlessly with 2D/3D physics colliders and the Unity GUI system. Can trace your finger, throw objects around, pivot them...
    /// All supports automatic tweening of these interactions.
    /// <br/><br/>
    /// <b>[Trace] is an abstract super class for traceable implementations, described in other scripts.</b>
    /// </summary>
    [DisallowMultipleComponent]
    public abstract class Traceable : Drawable, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Rebuilt in hierarchy order by Refresh; currentTraceGroupIndex points into it.
        /// </summary>
        protected List<TraceGroup> traceGroups = new List<TraceGroup>();

        /// <summary>
        /// Is -1 when there are no groups and equals traceGroups.Count after the last group is
        /// done; ActiveTraceGroup returns null in both cases.
        /// </summary>
        protected int currentTraceGroupIndex;

        /// <summary>
        /// Limits the trace end event to one send. It is set by OnPointerUp or RestartTraceGroup,
        /// whichever sends first.
        /// </summary>
        protected bool sentTraceEndEvent;

        private Queue<TracePointIsTraceableEvent> tracePointIsTraceableEvents = new Queue<TracePointIsTraceableEvent>();

        protected List<ITraceEventsSubscriber> subscriberList = new List<ITraceEventsSubscriber>();

        public bool IsTracing
        {
            get; private set;
        }

        public bool IsCompleted
        {
            get; private set;
        }

        public TraceGroup ActiveTraceGroup
        {
            get
            {
                if (this.currentTraceGroupIndex >= 0 && this.currentTraceGroupIndex < this.traceGroups.Count)
                {
                    return this.traceGroups[this.currentTraceGroupIndex];
                }

                return null;
            }
        }

        /// <summary>
        /// Returns a new array on each call, so changing it does not affect the groups held here.
        /// </summary>
        public TraceGroup[] TraceGroups
        {
            get
            {
                return this.traceGroups.ToArray();
            }
        }

        protected override bool AllowMultitouch
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public override void OnPointerDown(PointerEventData eventData)
        {
            // Ignores a second pointer while a trace runs, a finished trace, and a Traceable with
            // no groups.
            if (this.IsCompleted || this.IsTracing || this.currentTraceGroupIndex < 0)
            {
                return;
            }

            base.OnPointerDown(eventData);

            this.IsTracing = true;
        }

        /// <inheritdoc/>
        public override void OnPointerUp(PointerEventData eventData)
        {
            if (!this.IsTracing)
            {
                return;
            }

            // Only the pointer that started the trace can end it; PointerId is inherited.
            if (this.PointerId.Equals(eventData.pointerId))
            {
                base.OnPointerUp(eventData);

                this.IsTracing = false;

                if (!this.sentTraceEndEvent)
                {
                    TraceEventManager.OnTraceEnd(this.gameObject, TraceEndEventCause.PointerUp);

                    for (int i = 0; i < this.subscriberList.Count; i++)
                    {
                        this.subscriberList[i].OnTraceEnd(this.gameObject, TraceEndEventCause.PointerUp);
                    }

                    this.sentTraceEndEvent = true;
                }
            }
        }

        /// <summary>
        /// Refresh the information that defines the trace groups.
        /// </summary>
        public virtual void Refresh()
        {
            // The groups are rebuilt and refreshed before ResetTrace, since ResetTrace works on
            // the rebuilt lists.
            this.traceGroups.Clear();
            this.traceGroups.AddRange(this.gameObject.GetComponentsInChildren<TraceGroup>());

            for (int i = 0; i < this.traceGroups.Count; i++)
            {
                this.traceGroups[i].Refresh();
            }

            this.ResetTrace();
        }

        /// <summary>
        /// Reset the trace so that the player can restart the trace. Calling this will not do anything with the drawn lines. Use ClearLineRenderers() for that.
        /// </summary>
        public virtual void ResetTrace()
        {
            // Ends a pointer that is still held. This has to happen while IsTracing is still true,
            // because OnPointerUp does nothing otherwise. IsTracing is forced off at the end in
            // case the pointer ids differ.
            if (this.latestEventData != null)
            {
                this.OnPointerUp(this.latestEventData);
            }

            this.ClearPens();

            if (this.traceGroups.Count > 0)
            {
                // Only the first group starts traceable. Each SetTraceable call queues one event
                // per point, so groups of 3 and 2 points queue 5 events, delivered over 5 frames.
                this.traceGroups[0].SetTraceable(true);

                for (int i = 1; i < this.traceGroups.Count; i++)
                {
                    this.traceGroups[i].SetTraceable(false);
                }

                for (int i = 0; i < this.traceGroups.Count; i++)
                {
                    this.traceGroups[i].ResetTrace();
                }
            }

            this.currentTraceGroupIndex = this.traceGroups.Count > 0 ? 0 : -1;

            this.drawPositions.Clear();

            this.IsCompleted = false;
            this.reusePreviousPen = false;

            this.IsTracing = false;
        }

        public bool Subscribe(ITraceEventsSubscriber subscriber)
        {
            if (!this.subscriberList.Contains(subscriber))
            {
                this.subscriberList.Add(subscriber);
                return true;
            }

            return false;
        }

        public bool Unsubscribe(ITraceEventsSubscriber subscriber)
        {
            return this.subscriberList.Remove(subscriber);
        }

        /// <summary>
        /// Joins the points of all groups in group order; each group refreshes its children first.
        /// </summary>
        public GameObject[] GetTracePoints()
        {
            List<GameObject> tracePoints = new List<GameObject>();

            for (int i = 0; i < this.traceGroups.Count; i++)
            {
                tracePoints.AddRange(this.traceGroups[i].GetTracePoints());
            }

            return tracePoints.ToArray();
        }

        internal virtual void OnTracePointHit(TracePoint tracePoint, TracePoint nextExpectedTracePoint)
        {
            // Each point is reported once. It is marked untraceable right after the events, which
            // also queues an IsTraceable event, so later hits do nothing until it is made
            // traceable again.
            if (tracePoint.IsTraceable)
            {
                GameObject next = nextExpectedTracePoint != null ? nextExpectedTracePoint.gameObject : null;
                TraceEventManager.OnTracePointHit(this.gameObject, tracePoint.gameObject, next);

                for (int i = 0; i < this.subscriberList.Count; i++)
                {
                    this.subscriberList[i].OnTracePointHit(this.gameObject, tracePoint.gameObject, next);
                }

                tracePoint.IsTraceable = false;
            }
        }

        internal virtual void OnTraceGroupDone(TraceGroup traceGroup, TracePoint tracePointHit)
        {
            // Only the current group can finish; calls for other groups, or a repeat for a group
            // already passed, fall through.
            if (this.currentTraceGroupIndex >= 0 && this.currentTraceGroupIndex < this.traceGroups.Count && this.traceGroups[this.currentTraceGroupIndex].Equals(traceGroup))
            {
                TraceEventManager.OnTraceGroupDone(this.gameObject, traceGroup.gameObject);

                for (int i = 0; i < this.subscriberList.Count; i++)
                {
                    this.subscriberList[i].OnTraceGroupDone(this.gameObject, traceGroup.gameObject);
                }

                this.traceGroups[this.currentTraceGroupIndex].SetTraceable(false);

                // With 2 groups, finishing group 0 unlocks group 1. Finishing group 1 moves the
                // index to 2, equal to the count, and sets IsCompleted without unlocking any
                // group.
                this.currentTraceGroupIndex++;

                if (this.currentTraceGroupIndex == this.traceGroups.Count)
                {
                    this.IsCompleted = true;
                }
                else
                {
                    this.traceGroups[this.currentTraceGroupIndex].SetTraceable(true);
                }
            }
        }

        /// <summary>
        /// Queued instead of sent at once; Update delivers it on a later frame.
        /// </summary>
        internal void OnTracePointIsTraceable(TracePoint tracePoint, bool enabled)
        {
            this.tracePointIsTraceableEvents.Enqueue(new TracePointIsTraceableEvent(tracePoint, enabled));
        }

        protected virtual void RestartTraceGroup()
        {
            // The end event goes out before OnPointerUp, so it carries RestartTraceGroup as its
            // cause; OnPointerUp then finds sentTraceEndEvent set and sends nothing more.
            if (!this.sentTraceEndEvent)
            {
                TraceEventManager.OnTraceEnd(this.gameObject, TraceEndEventCause.RestartTraceGroup);

                for (int i = 0; i < this.subscriberList.Count; i++)
                {
                    this.subscriberList[i].OnTraceEnd(this.gameObject, TraceEndEventCause.RestartTraceGroup);
                }

                this.sentTraceEndEvent = true;
            }

            if (this.latestEventData != null)
            {
                this.OnPointerUp(this.latestEventData);
            }

            this.IsTracing = false;

            this.ClearCurrentPen();

            this.reusePreviousPen = false;

            // Makes every point of the current group traceable again; currentTraceGroupIndex must
            // be a valid group index here.
            this.traceGroups[this.currentTraceGroupIndex].SetTraceable(true);
        }

        /// <summary>
        /// Start is called on the frame when a script is enabled just before any of the Update methods are called the first time.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            this.Refresh();
        }

        private void Update()
        {
            // Delivers at most one queued event per frame; an entry whose point has been destroyed
            // is dropped without notifying anyone.
            if (this.tracePointIsTraceableEvents.Count > 0)
            {
                TracePointIsTraceableEvent tracePointIsTraceableEvent = this.tracePointIsTraceableEvents.Dequeue();

                if (tracePointIsTraceableEvent.tracePoint)
                {
                    TraceEventManager.OnTracePointIsTraceable(tracePointIsTraceableEvent.tracePoint.gameObject, tracePointIsTraceableEvent.isTraceable);

                    for (int i = 0; i < this.subscriberList.Count; i++)
                    {
                        this.subscriberList[i].OnTracePointIsTraceable(tracePointIsTraceableEvent.tracePoint.gameObject, tracePointIsTraceableEvent.isTraceable);
                    }
                }
            }
        }

        private struct TracePointIsTraceableEvent
        {
            public TracePoint tracePoint;
            public bool isTraceable;

            public TracePointIsTraceableEvent(TracePoint tracePoint, bool isTraceable)
            {
                this.tracePoint = tracePoint;
                this.isTraceable = isTraceable;
            }
        }

        /// <summary>
        /// Why a trace ended: RestartTraceGroup is sent by RestartTraceGroup and PointerUp by
        /// OnPointerUp.
        /// </summary>
        public enum TraceEndEventCause : int
        {
            RestartTraceGroup,
            PointerUp
        }
    }
}
