/*
 * Lets the player trace a path through ordered trace points, as in a dot-to-dot game. The last
 * entry of drawPositions always follows the pointer: OnPointerDown adds it, DrawLine moves it, and
 * OnPointerUp removes it. When a traceable point is hit, the current segment is pinned to that
 * point, optionally switched to the finished material, and kept. A new pen then starts from that
 * point. Refresh draws a line between the first and last points of the current group, and
 * completing the traceable reports success.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule
{
    /// <summary>
    /// A dot-to-dot traceable allows the player to trace paths defined by TracePoints - like in a dot-to-dot game.
    /// </summary>
    [AddComponentMenu("SolvoVex/Input/Dot To Dot Traceable")]
    [DisallowMultipleComponent]
    public sealed class DotToDotTraceable : Traceable
    {
        private LineRenderer preRenderedLine;

        [SerializeField]
        [Tooltip("The optional material to use on the LineRenderers that are already done. If none is set, all line renderers will use the original material.")]
        private Material finishedPenMaterial;

        /** BEGIN Traceable IMPLEMENTATIONS **/

        public override void OnPointerDown(PointerEventData eventData)
        {
            // Presses are ignored while a trace is running, after completion, or when the group
            // index is negative.
            if (IsCompleted || IsTracing || currentTraceGroupIndex < 0)
                return;

            base.OnPointerDown(eventData);

            // At the initial beginning, clear any pre-rendered line.
            if (currentTraceGroupIndex < traceGroups.Count)
            {
                var pointerPosition = new Vector3(eventData.position.x, eventData.position.y, screenDepth);
                var startingPoint = Camera.main.ScreenToWorldPoint(pointerPosition);
                drawPositions.Add(startingPoint);

                var startingTraceGroup = traceGroups[currentTraceGroupIndex];
                // Only a fresh group, whose next expected index is 0, clears the old pen and
                // counts point 0 as hit, so resuming a partly traced group keeps its finished
                // segments.
                if (startingTraceGroup.NextExpectedTracePointIndex == 0)
                {
                    ClearCurrentPen();
                    startingTraceGroup.TriggerTracePointHitOnTracePointIndex(0);
                }

                // .. But don't create a new pen, unlike normal traceables, because the line will survive.
                reusePreviousPen = true;
                OnDrag(eventData);

                // Set this field to false in order not to report TraceEnd prematurely
                sentTraceEndEvent = false;
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            // Only the pointer that started the trace trims the line, and only if it holds a
            // position. The dropped entry is the loose end that follows the pointer.
            if (PointerId.Equals(eventData.pointerId) && drawPositions.Count > 0)
            {
                // Remove the pointer's position from the line, if it hasn't been snapped to a trace point, as a success
                drawPositions.RemoveAt(drawPositions.Count - 1);
                currentLineRenderer.positionCount = drawPositions.Count;
                currentLineRenderer.SetPositions(drawPositions.ToArray());
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            // The previous pre-rendered line is destroyed first, so repeated Refresh calls don't
            // stack copies.
            if (preRenderedLine != null)
            {
                Destroy(preRenderedLine.gameObject);
                preRenderedLine = null;
            }

            // Pre-render the finished trace line, if it exists
            if (currentTraceGroupIndex >= 0 && currentTraceGroupIndex < traceGroups.Count)
            {
                var lastTraceGroup = traceGroups[currentTraceGroupIndex];
                List<TracePoint> lastTraceGroupPoints = lastTraceGroup.Children;
                // Groups with two or fewer points get no pre-rendered line. The line joins only
                // the first and last points, not the points in between.
                if (lastTraceGroupPoints != null && lastTraceGroupPoints.Count > 2)
                {
                    preRenderedLine = GetLineRenderer();
                    preRenderedLine.gameObject.name = "Pre-rendered line";
                    Vector3[] linePositions = new Vector3[]
                    {
                        lastTraceGroupPoints[0].transform.position,
                        lastTraceGroupPoints[lastTraceGroupPoints.Count-1].transform.position
                    };

                    preRenderedLine.positionCount = linePositions.Length;
                    preRenderedLine.SetPositions(linePositions);
                    if (finishedPenMaterial != null)
                    {
                        preRenderedLine.sharedMaterial = finishedPenMaterial;
                    }
                }
            }
        }

        internal override void OnTracePointHit(TracePoint tracePoint, TracePoint nextExpectedTracePoint)
        {
            if (tracePoint.IsTraceable)
            {
                // The pointer position is saved before its slot is overwritten by the trace point.
                // For example, [A, pointer] becomes [A, B] on the finished pen, and the new pen
                // starts as [B, pointer].
                int lastIndex = drawPositions.Count - 1;
                Vector3 pointerPosition = drawPositions[lastIndex];

                if (currentLineRenderer != null)
                {
                    // Update line to have the trace point as its most recent position
                    drawPositions[lastIndex] = tracePoint.transform.position;
                    currentLineRenderer.positionCount = drawPositions.Count;
                    currentLineRenderer.SetPositions(drawPositions.ToArray());

                    // Set current line renderer to use the finished pen material, if one has been set
                    if (finishedPenMaterial != null)
                    {
                        currentLineRenderer.sharedMaterial = finishedPenMaterial;
                    }
                }

                // After this call, currentLineRenderer is the new pen, so the finished material
                // set above stays on the old one.
                CreateNewPen();
                drawPositions.Clear();
                drawPositions.Add(tracePoint.transform.position);
                drawPositions.Add(pointerPosition);
            }

            base.OnTracePointHit(tracePoint, nextExpectedTracePoint);
        }

        internal override void OnTraceGroupDone(TraceGroup traceGroup, TracePoint tracePointHit)
        {
            base.OnTraceGroupDone(traceGroup, tracePointHit);

            // The base call may mark the traceable completed. Only then is success sent, first to
            // TraceEventManager and then to each subscriber in list order.
            if (IsCompleted)
            {
                TraceEventManager.OnSuccess(gameObject);
                for (int i = 0; i < subscriberList.Count; ++i)
                {
                    subscriberList[i].OnSuccess(gameObject);
                }
            }
        }

        protected override void DrawLine(Vector3 newPosition)
        {
            // Nothing is drawn after completion. Otherwise only the last position moves, and new
            // positions are added only by OnTracePointHit.
            if (IsCompleted)
                return;

            if (drawPositions != null && drawPositions.Count > 0)
            {
                drawPositions[drawPositions.Count - 1] = newPosition;
                currentLineRenderer.positionCount = drawPositions.Count;
                currentLineRenderer.SetPositions(drawPositions.ToArray());
            }
        }
    }
}
