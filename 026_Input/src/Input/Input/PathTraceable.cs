/*
 * Makes tracing follow the polyline through the current trace group's points: each pointer
 * position is projected onto the nearest segment and, if close enough, the line renderer is
 * redrawn from the group's first point up to that projection, and the group's success is evaluated
 * at its screen position; if not close enough, the group restarts. A trace may only begin on the
 * group's first point, found by a 3D and then a 2D raycast, unless that point is no longer
 * traceable. When a group finishes and the index has moved past the last group, the weighted
 * cleared fractions are compared with the success percentage to raise success or fail. Otherwise a
 * new pen begins the next group. The cache of rendered trace points is shared by drawing, reset
 * and restart.
 */
namespace InputModule
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Utils.Unity.MathExtensions;

    /// <summary>
    /// Player input via a unified interface for keyboard, game controllers, mouse cursor, and touch.
    /// Works seamlessly with 2D/3D physics colliders and the Unity GUI system. Can trace your finger, throw objects around, pivot them...
    /// All supports automatic tweening of these interactions.
    /// <br/><br/>
    /// <b>[PathTraceable] is used to allow the parent Trace component to have trace objectives of the Trace point paths type.</b>
    /// </summary>
    [UnityEngine.AddComponentMenu("SolvoVex/Input/Path Traceable")]
    [UnityEngine.DisallowMultipleComponent]
    public sealed class PathTraceable : Traceable
    {
        /// <summary>
        /// Compared inclusively against the distance between the pointer's world position and its
        /// projection onto the nearest path segment.
        /// </summary>
        [UnityEngine.Range(0.01F, 10F)]
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("How far in Unity units from the line of way points the user is allowed to draw, and it still counts as a trace. When further away, the trace for that trace group is restarted.")]
        private float tolerance = 0.1F;

        /// <summary>
        /// Compared with the 0-100 score computed once every trace group is done; a score equal to
        /// this value passes.
        /// </summary>
        [UnityEngine.Range(00, 100)]
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("How many percent of the trace points must be hit for the trace to be considered a success?")]
        private int successPercentage = 80;

        /// <summary>
        /// How far in Unity units from the line of trace points is the user allowed to draw, and it still be successful.
        /// </summary>
        public float Tolerance
        {
            get
            {
                return this.tolerance;
            }

            // Only negative values throw, so zero is accepted here even though the inspector range
            // starts at 0.01.
            internal set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Tolerance has to be a positive value.", nameof(value));
                }

                this.tolerance = value;
            }
        }

        /// <summary>
        /// The percentage of trace points that must be hit to succeed.
        /// </summary>
        public int SuccessPercentage
        {
            get
            {
                return this.successPercentage;
            }

            // Both ends, 0 and 100, are accepted.
            internal set
            {
                if (value < 0 || value > 100)
                {
                    throw new ArgumentException("Success percentage has to be a valid percentage value 0-100.", nameof(value));
                }

                this.successPercentage = value;
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // A negative group index means there is no active group to begin on.
            if (this.IsCompleted || this.IsTracing || this.currentTraceGroupIndex < 0)
            {
                return;
            }

            // The press is forwarded to the base and drawn at once only when it lands where a
            // trace may start; otherwise BeginPathTrace has already restarted the group.
            bool hittingRightTracePoint = this.BeginPathTrace(eventData);

            if (hittingRightTracePoint)
            {
                base.OnPointerDown(eventData);

                this.OnDrag(eventData);
            }
        }

        internal override void OnTraceGroupDone(TraceGroup traceGroup, TracePoint tracePointHit)
        {
            // Ignores groups other than the current one. The bounds check also means the group
            // count is at least one, which the division below relies on.
            if (this.currentTraceGroupIndex >= 0 && this.currentTraceGroupIndex < this.traceGroups.Count && this.traceGroups[this.currentTraceGroupIndex].Equals(traceGroup))
            {
                ProjectedPathTracePoint projectedPathTracePoint;
                // Draws the path up to the hit point first, so the finished group's line reaches
                // that point before the next group takes over.
                if (this.ProjectPointOnPathTrace(tracePointHit.transform.position, out projectedPathTracePoint))
                {
                    this.DrawPathTraceLine(projectedPathTracePoint);
                }

                base.OnTraceGroupDone(traceGroup, tracePointHit);

                // An index equal to the count means the last group has been handled.
                if (this.currentTraceGroupIndex == this.traceGroups.Count)
                {
                    // Each group weighs 1/count times its ClearedChildren. With four groups whose
                    // ClearedChildren are 1, 1, 1 and 0, the sum is 0.75, giving 75, which fails
                    // against the default 80.
                    float percentPerTraceGroup = 1.0F / this.traceGroups.Count;
                    float success = 0.0F;
                    for (int i = 0; i < this.traceGroups.Count; i++)
                    {
                        success += percentPerTraceGroup * this.traceGroups[i].ClearedChildren;
                    }

                    success *= 100.0F;
                    if (success >= this.successPercentage)
                    {
                        // The global manager is told before this object's own subscribers.
                        TraceEventManager.OnSuccess(this.gameObject);

                        for (int i = 0; i < this.subscriberList.Count; i++)
                        {
                            this.subscriberList[i].OnSuccess(this.gameObject);
                        }
                    }
                    else
                    {
                        TraceEventManager.OnFail(this.gameObject);

                        for (int i = 0; i < this.subscriberList.Count; i++)
                        {
                            this.subscriberList[i].OnFail(this.gameObject);
                        }
                    }
                }
                else
                {
                    // The next group gets a fresh line. BeginPathTrace then checks the latest
                    // pointer data against the new group's first point and restarts the group if
                    // the pointer is elsewhere.
                    this.CreateNewPen();
                    this.reusePreviousPen = false;
                    this.BeginPathTrace(this.latestEventData);
                }
            }
        }

        public override void ResetTrace()
        {
            base.ResetTrace();

            // Emptying the cache makes the next draw rebuild the line from the group's first
            // point.
            this.currentlyRenderedTracePoints.Clear();
        }

        /// <summary>
        /// Draws at the projected point rather than the raw pointer position, and evaluates group
        /// success at that projection's screen position.
        /// </summary>
        protected override void DrawLine(Vector3 newPosition)
        {
            if (this.IsCompleted)
            {
                return;
            }

            ProjectedPathTracePoint projectedPathTracePoint;
            if (this.ProjectPointOnPathTrace(newPosition, out projectedPathTracePoint))
            {
                this.DrawPathTraceLine(projectedPathTracePoint);

                this.traceGroups[this.currentTraceGroupIndex].EvaluateTraceGroupSuccess(InputComponent.MainCamera.WorldToScreenPoint(projectedPathTracePoint.projectedPoint));
            }
            else
            {
                // Straying further than the tolerance from every segment restarts the current
                // group.
                this.RestartTraceGroup();
            }
        }

        protected override void RestartTraceGroup()
        {
            base.RestartTraceGroup();

            this.currentlyRenderedTracePoints.Clear();
        }

        /// <summary>
        /// Needs a valid current group index and at least one child in that group, since it reads
        /// Children[0] directly.
        /// </summary>
        private bool BeginPathTrace(PointerEventData eventData)
        {
            Vector3 screenPosition = new Vector3(eventData.position.x, eventData.position.y, this.screenDepth);

            var tracePointZeroIndex = this.traceGroups[this.currentTraceGroupIndex].Children[0];

            bool isHittingRightTracePoint = false;
            var ray = InputComponent.MainCamera.ScreenPointToRay(screenPosition);

            RaycastHit hit;
            // The 2D ray intersection is tried only when the 3D ray misses or hits something other
            // than the first trace point.
            bool hasHit3D = Physics.Raycast(ray, out hit);
            {
                TracePoint tracePoint = hasHit3D ? hit.transform.gameObject.GetComponent<TracePoint>() : null;

                if (tracePoint != null && tracePoint == tracePointZeroIndex)
                {
                    isHittingRightTracePoint = true;
                }
                else
                {
                    RaycastHit2D hit2D = Physics2D.GetRayIntersection(ray);
                    if (hit2D)
                    {
                        tracePoint = hit2D.transform.gameObject.GetComponent<TracePoint>();
                        if (tracePoint != null && tracePoint == tracePointZeroIndex)
                        {
                            isHittingRightTracePoint = true;
                        }
                    }
                }
            }

            // Trace only if the pointer is hitting the right trace point, or the first trace point is already cleared.
            if (!tracePointZeroIndex.IsTraceable | isHittingRightTracePoint)
            {
                // Starting on the first point begins a fresh line. Starting elsewhere is allowed
                // only when that point is no longer traceable, and then the previous pen is
                // reused.
                this.reusePreviousPen = !isHittingRightTracePoint;
                this.sentTraceEndEvent = false;

                // Trace!
                return true;
            }
            else
            {
                this.RestartTraceGroup();

                return false;
            }
        }

        /// <summary>
        /// Returns false with a default value when the group index is past the end, when the group
        /// is empty (an error is logged), or when even the nearest segment is beyond the tolerance.
        /// </summary>
        private bool ProjectPointOnPathTrace(Vector3 pointToProject, out ProjectedPathTracePoint projectedPoint)
        {
            if (this.currentTraceGroupIndex < this.traceGroups.Count)
            {
                List<TracePoint> tracePoints = this.traceGroups[this.currentTraceGroupIndex].Children;

                if (tracePoints != null && tracePoints.Count > 0)
                {
                    List<ProjectedPathTracePoint> projectedPoints = new List<ProjectedPathTracePoint>(tracePoints.Count);

                    if (tracePoints.Count == 1)
                    {
                        // A single point forms a segment of zero length, so its position is the
                        // only candidate.
                        Vector3 projectedPoint2 = Math3d.ProjectPointOnLineSegment(tracePoints[0].transform.position, tracePoints[0].transform.position, pointToProject);
                        projectedPoints.Add(new ProjectedPathTracePoint(projectedPoint2, tracePoints[0], tracePoints[0]));
                    }
                    else
                    {
                        // n points give n-1 segments. For points (0,0), (1,0), (1,1) and a pointer
                        // at (0.9,0.05), the first segment projects to (0.9,0) at 0.05 and the
                        // second to (1,0.05) at 0.1. The first segment wins and is accepted with a
                        // tolerance of 0.1.
                        for (int i = 1; i < tracePoints.Count; i++)
                        {
                            TracePoint lastPoint = tracePoints[i - 1];
                            TracePoint point = tracePoints[i];

                            Vector3 projectedPoint2 = Math3d.ProjectPointOnLineSegment(lastPoint.transform.position, point.transform.position, pointToProject);
                            projectedPoints.Add(new ProjectedPathTracePoint(projectedPoint2, lastPoint, point));
                        }
                    }

                    ProjectedPathTracePoint closestPointOnLine = new ProjectedPathTracePoint();
                    float minDist = float.PositiveInfinity;

                    for (int i = 0; i < projectedPoints.Count; i++)
                    {
                        float dist = (projectedPoints[i].projectedPoint - pointToProject).magnitude;
                        // The strict comparison keeps the earlier segment when two are equally
                        // close.
                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestPointOnLine = projectedPoints[i];
                        }
                    }

                    if (minDist <= this.tolerance)
                    {
                        projectedPoint = closestPointOnLine;

                        return true;
                    }
                }
                else
                {
                    Debug.LogError("Cannot calculate a point on a tracing path, the current trace group has too few trace points.");
                }
            }

            projectedPoint = new ProjectedPathTracePoint();

            return false;
        }

        /// <summary>
        /// Builds the point list from cached whole trace points plus the projected point. The cache
        /// is rebuilt only when the pointer reaches a later segment.
        /// </summary>
        private void DrawPathTraceLine(ProjectedPathTracePoint pointOnLine)
        {
            this.drawPositions.Clear();

            int next = pointOnLine.lineSegmentStart.IndexInTraceGroup;
            TracePoint latestDrawPosition = this.currentlyRenderedTracePoints.Count > 0 ? this.currentlyRenderedTracePoints[this.currentlyRenderedTracePoints.Count - 1] : null;
            if (latestDrawPosition == null)
            {
                List<TracePoint> tracePoints = this.traceGroups[this.currentTraceGroupIndex].Children;
                for (int i = 0; i <= next; i++)
                {
                    this.currentlyRenderedTracePoints.Add(tracePoints[i]);
                    this.drawPositions.Add(tracePoints[i].transform.position);
                }

                this.drawPositions.Add(pointOnLine.projectedPoint);
            }
            else
            {
                // Index of the last fully drawn trace point, compared with the start of the
                // segment now under the pointer.
                int current = latestDrawPosition.IndexInTraceGroup;

                // Check if the next is a line segment further along the path...
                if (next > current)
                {
                    // Clear the rendered points we have from before...
                    //   ...because we no longer need them.
                    this.currentlyRenderedTracePoints.Clear();

                    List<TracePoint> tracePoints = this.traceGroups[this.currentTraceGroupIndex].Children;
                    for (int i = 0; i <= next; i++)
                    {
                        this.currentlyRenderedTracePoints.Add(tracePoints[i]);
                    }
                }

                // Draw the already rendered points...
                for (int i = 0; i < this.currentlyRenderedTracePoints.Count; i++)
                {
                    this.drawPositions.Add(this.currentlyRenderedTracePoints[i].transform.position);
                }

                // ...and also the next line segment.
                if (next >= current)
                {
                    this.drawPositions.Add(pointOnLine.projectedPoint);
                }
            }

            // The position count is set first so the renderer holds exactly as many points as the
            // array passed to it.
            this.currentLineRenderer.positionCount = this.drawPositions.Count;
            this.currentLineRenderer.SetPositions(this.drawPositions.ToArray());
        }

        /// <summary>
        /// Holds a projected position together with the two trace points of the segment it lies on.
        /// The default value, with null points, is returned when projection fails.
        /// </summary>
        private struct ProjectedPathTracePoint
        {
            public Vector3 projectedPoint;
            public TracePoint lineSegmentStart;
            public TracePoint lineSegmentEnd;

            public ProjectedPathTracePoint(Vector3 projectedPoint, TracePoint lineSegmentStart, TracePoint lineSegmentEnd)
            {
                this.projectedPoint = projectedPoint;
                this.lineSegmentStart = lineSegmentStart;
                this.lineSegmentEnd = lineSegmentEnd;
            }
        }

        /// <summary>
        /// The group's trace points already drawn in full, in path order. ResetTrace and
        /// RestartTraceGroup empty it.
        /// </summary>
        private List<TracePoint> currentlyRenderedTracePoints = new List<TracePoint>();

        private void Awake()
        {
            // Local alignment keeps the line aligned to its transform instead of turning toward
            // the camera.
            this.lineRendererAlignment = LineAlignment.Local;
        }
    }
}
