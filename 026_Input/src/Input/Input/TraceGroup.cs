/*
 * Tracks one ordered group of trace points under a Traceable and decides when the group is
 * finished. Refresh finds the parent Traceable and the child TracePoint components, and it has to
 * run before hits are handled, because OnTracePointHit returns early without a parent or children.
 * Hits come in from TracePoint and are filtered by the parent's mode, path or dot-to-dot. They are
 * then passed to the parent Traceable and checked for group completion, which ends in the parent's
 * OnTraceGroupDone. Progress is kept in the children's IsTraceable flags, which the parent clears
 * on each accepted hit.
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
    /// <b>[TraceGroup] keeps references to all contained tracepoints and keeps track on the progress of the user so it knows when to pass the turn to the next trace group.</b>
    /// </summary>
    [UnityEngine.AddComponentMenu("SolvoVex/Input/Trace Group")]
    [UnityEngine.DisallowMultipleComponent]
    public class TraceGroup : MonoBehaviour
    {
        /// <summary>
        /// Filled in hierarchy order by Refresh. Index 0 is the start point in path mode and the
        /// first expected point in dot-to-dot mode, and the last entry is the finish point in path
        /// mode.
        /// </summary>
        private List<TracePoint> children = new List<TracePoint>();
        private Traceable parent;

        /// <summary>
        /// Index into children of the point that must be hit next in dot-to-dot mode. It is -1 for
        /// an empty group and equals children.Count once every point has been hit in order.
        /// </summary>
        private int nextExpectedTracePointIndex;

        internal List<TracePoint> Children
        {
            get
            {
                return this.children;
            }
        }

        /// <summary>
        /// Share of children whose IsTraceable is false, from 0 to 1. It is set by
        /// EvaluateClearedChildren and put back to 0 by ResetTrace.
        /// </summary>
        internal float ClearedChildren
        {
            get; private set;
        }

        internal int NextExpectedTracePointIndex
        {
            get
            {
                return this.nextExpectedTracePointIndex;
            }
        }

        /// <summary>
        /// The parent is looked up only while none is cached, but children are rebuilt on every
        /// call, so points added to or removed from the hierarchy appear after this call.
        /// </summary>
        public void Refresh()
        {
            if (this.parent == null)
            {
                this.parent = this.gameObject.GetComponentInParent<Traceable>();
            }

            this.children.Clear();
            this.children.AddRange(this.GetComponentsInChildren<TracePoint>());

            for (int i = 0; i < this.children.Count; i++)
            {
                this.children[i].Refresh();
            }
        }

        /// <summary>
        /// Only rewinds this group's own counters; the points' IsTraceable flags are set by the
        /// parent Traceable through SetTraceable.
        /// </summary>
        public void ResetTrace()
        {
            this.nextExpectedTracePointIndex = this.children.Count > 0 ? 0 : -1;
            this.ClearedChildren = 0.0F;
        }

        public GameObject[] GetTracePoints()
        {
            this.Refresh();

            GameObject[] gameObjects = new GameObject[this.children.Count];
            for (int i = 0; i < this.children.Count; i++)
            {
                gameObjects[i] = children[i].gameObject;
            }

            return gameObjects;
        }

        public int IndexOfChild(TracePoint child)
        {
            return this.children.IndexOf(child);
        }

        internal void OnTracePointHit(TracePoint tracePoint, PointerEventData eventData)
        {
            if (this.parent == null || this.children == null || this.children.Count == 0)
            {
                return;
            }

            // The starting trace point is a special case. It triggers actual pointer simulation.
            if (!parent.IsTracing && parent is PathTraceable)
            {
                // In path mode with no trace under way, only a hit on the first point starts
                // tracing, by sending the event to the parent as a pointer down with IsDrawing set
                // to false first.
                if (tracePoint == this.children[0])
                {
                    this.parent.IsDrawing = false;
                    this.parent.OnPointerDown(eventData);
                }
                else
                {
                    // Cancel OnTracePointHit event if you are in "Trace path mode" and are not yet tracing.
                    return;
                }
            }

            // Dot-to-dot only accepts the point at nextExpectedTracePointIndex. With children A,
            // B, C and the index at 0, a hit on B is ignored. A hit on A moves the index to 1 and
            // reports A with B as the next point. After C the index is 3 and the next point is
            // null.
            if (this.parent is DotToDotTraceable)
            {
                if (this.nextExpectedTracePointIndex >= 0 && this.nextExpectedTracePointIndex < this.children.Count && this.children[this.nextExpectedTracePointIndex].Equals(tracePoint))
                {
                    // The next child we expect to be hit.
                    this.nextExpectedTracePointIndex++;

                    TracePoint nextExpectedTracePoint = null;
                    if (this.nextExpectedTracePointIndex >= 0 && this.nextExpectedTracePointIndex < this.children.Count)
                    {
                        nextExpectedTracePoint = this.children[this.nextExpectedTracePointIndex];
                    }

                    this.parent.OnTracePointHit(tracePoint, nextExpectedTracePoint);
                }
            }
            else
            {
                // Other modes pass on every hit with no next point; the parent ignores points that
                // are already cleared.
                this.parent.OnTracePointHit(tracePoint, null);
            }

            // Runs even after an out-of-order dot-to-dot hit; the private overload only acts for
            // DotToDotTraceable.
            this.EvaluateTraceGroupSuccess(tracePoint);
        }

        /// <summary>
        /// Each assignment goes through the TracePoint setter, which also queues an IsTraceable
        /// event on the parent Traceable.
        /// </summary>
        internal void SetTraceable(bool traceable)
        {
            for (int i = 0; i < this.children.Count; i++)
            {
                this.children[i].IsTraceable = traceable;
            }
        }

        /// <summary>
        /// Simulates a hit with null event data; an index at or past the end is ignored.
        /// </summary>
        internal void TriggerTracePointHitOnTracePointIndex(int index)
        {
            if (this.children.Count > index)
            {
                this.OnTracePointHit(this.children[index], null);
            }
        }

        /// <summary>
        /// Path mode finishes a group only when a ray from the main camera through the screen
        /// position hits the group's last point. 3D and 2D physics are both tested, so both may
        /// report. The parent ignores a second OnTraceGroupDone for a group it has already passed.
        /// </summary>
        internal void EvaluateTraceGroupSuccess(Vector3 screenPosition)
        {
            if (this.parent is PathTraceable)
            {
                this.EvaluateClearedChildren();

                // The last point has to be hit to count as a completed trace group.
                TracePoint lastTracePoint = children[children.Count - 1];

                var ray = InputComponent.MainCamera.ScreenPointToRay(screenPosition);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    TracePoint tracePoint = hit.transform.gameObject.GetComponent<TracePoint>();

                    if (tracePoint != null && tracePoint == lastTracePoint)
                    {
                        // For a one-point group the hit is also reported here; the parent drops it
                        // if the point is already cleared.
                        if (children.Count == 1)
                        {
                            this.parent.OnTracePointHit(tracePoint, null);
                        }

                        this.parent.OnTraceGroupDone(this, tracePoint);
                    }
                }

                RaycastHit2D hit2D = Physics2D.GetRayIntersection(ray);
                if (hit2D)
                {
                    TracePoint tracePoint = hit2D.transform.gameObject.GetComponent<TracePoint>();
                    if (tracePoint != null && tracePoint == lastTracePoint)
                    {
                        if (children.Count == 1)
                        {
                            this.parent.OnTracePointHit(tracePoint, null);
                        }

                        this.parent.OnTraceGroupDone(this, tracePoint);
                    }
                }
            }
        }

        /// <summary>
        /// A dot-to-dot group is done once none of its points is still traceable.
        /// </summary>
        private void EvaluateTraceGroupSuccess(TracePoint tracePointHit)
        {
            if (this.parent is DotToDotTraceable)
            {
                this.EvaluateClearedChildren();

                bool traceGroupAllHit = true;
                for (int i = 0; i < this.children.Count; i++)
                {
                    if (this.children[i].IsTraceable)
                    {
                        traceGroupAllHit = false;
                        break;
                    }
                }

                if (traceGroupAllHit)
                {
                    this.parent.OnTraceGroupDone(this, tracePointHit);
                }
            }
        }

        /// <summary>
        /// Each non-traceable child adds an equal share. With 4 children of which 3 are cleared,
        /// each adds 0.25 and the result is 0.75. An empty group counts as fully cleared, 1.
        /// </summary>
        private void EvaluateClearedChildren()
        {
            if (this.children != null && this.children.Count > 0)
            {
                float percentPerTracePoint = 1.0F / this.children.Count;
                float clearedPercent = 0.0F;

                for (int i = 0; i < this.children.Count; i++)
                {
                    if (!this.children[i].IsTraceable)
                    {
                        clearedPercent += percentPerTracePoint;
                    }
                }

                this.ClearedChildren = clearedPercent;
            }
            else
            {
                this.ClearedChildren = 1.0F;
            }
        }
    }
}
