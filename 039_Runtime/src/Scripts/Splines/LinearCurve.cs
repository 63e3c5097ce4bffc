/*
 * Represents a straight segment from startPoint to endPoint behind the general spline interface.
 * Distance, closest-point and time-advance methods use closed-form math instead of sampling, and
 * each setter recomputes the distance. Evaluate, GetClosestT and AdvanceTimeByDistance clamp to
 * 0..1, so the segment never loops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Movement.Splines
{
    /// <summary>
    /// This is a special linear curve that can be used with all of the SplineBase functions.
    /// It represent a linear path with a start and end point (no middle control points).
    /// </summary>
    [Serializable]
    public class LinearCurve : SplineBase
    {
        /// <summary>
        /// The two endpoints, serialized by Unity. Index 0 is startPoint and index 1 is endPoint in
        /// every indexed method.
        /// </summary>
        [SerializeField]
        private Vector3 startPoint;
        [SerializeField]
        private Vector3 endPoint;

        /// <inheritdoc />
        public override int PointCount
        {
            get { return 2; }
        }

        /// <inheritdoc />
        public override IEnumerable<Vector3> Points
        {
            get
            {
                yield return startPoint;
                yield return endPoint;
            }
        }

        /// <summary>
        /// Creates a new linear curve using default values.
        /// </summary>
        public LinearCurve()
        {
            Reset();
        }

        /// <summary>
        /// Creates a new linear curve using the specified values.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="end">The end point.</param>
        public LinearCurve(Vector3 start, Vector3 end)
        {
            Set(start, end);
        }

        /// <inheritdoc />
        public override void Reset()
        {
            // Default is a unit-length segment along +Z from the origin.
            startPoint = Vector3.zero;
            endPoint = Vector3.forward;
            CalculateDistance();
        }

        /// <inheritdoc />
        public override void CalculateDistance(int samples)
        {
            // The exact length is known, so samples is ignored.
            totalDistance = Vector3.Distance(startPoint, endPoint);
        }

        /// <inheritdoc />
        public override float DistanceBetweenTimes(float t1, float t2)
        {
            // Speed is constant, so distance is linear in time and not clamped. On a 10-unit line,
            // 0.2 to 0.7 gives 5, and the reversed times give -5.
            return (t2 - t1) * totalDistance;
        }

        /// <inheritdoc />
        public override void DrawDebug(Color color, float duration, int steps = 100)
        {
            // Draws the stored points with no transform applied.
            Debug.DrawLine(startPoint, endPoint, color, duration);
        }

        /// <inheritdoc />
        public override void DrawGizmos(Transform transform = null, float controlPointScale = 1f, int steps = 100)
        {
            float scale = controlPointScale * GizmoSphereSize;

            // With a transform, the line and spheres use the world positions of the local points.
            // A zero or negative scale draws only the line.
            if (transform != null)
            {
                Vector3 startPos = transform.TransformPoint(startPoint);
                Vector3 endPos = transform.TransformPoint(endPoint);
                Gizmos.DrawLine(startPos, endPos);

                if (scale > 0f)
                {
                    Gizmos.DrawSphere(startPos, scale);
                    Gizmos.DrawSphere(endPos, scale);
                }
            }
            else
            {
                Gizmos.DrawLine(startPoint, endPoint);

                if (scale > 0f)
                {
                    Gizmos.DrawSphere(startPoint, scale);
                    Gizmos.DrawSphere(endPoint, scale);
                }
            }
        }

        /// <inheritdoc />
        public override void DrawGizmosWithIcons(string iconName, int selectedIndex = -1, string selectedIconName = null, Transform transform = null, int steps = 100)
        {
            Vector3 startPos = startPoint;
            Vector3 endPos = endPoint;

            if (transform != null)
            {
                startPos = transform.TransformPoint(startPos);
                endPos = transform.TransformPoint(endPos);
            }

            Gizmos.DrawLine(startPos, endPos);
            // The point at selectedIndex uses selectedIconName; the default of -1 selects neither
            // point.
            Gizmos.DrawIcon(startPos, selectedIndex != 0 ? iconName : selectedIconName, false);
            Gizmos.DrawIcon(endPos, selectedIndex != 1 ? iconName : selectedIconName, false);
        }

        /// <inheritdoc />
        public override Vector3 GetPoint(int index)
        {
            // Indices other than 0 and 1 return the zero vector.
            if (index == 0) return startPoint;
            if (index == 1) return endPoint;
            return Vector3.zero;
        }

        /// <summary>
        /// Sets the control points of the curve.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="end">The end point.</param>
        public void Set(Vector3 start, Vector3 end)
        {
            startPoint = start;
            endPoint = end;
            CalculateDistance();
        }

        /// <inheritdoc />
        public override void SetPoint(int index, Vector3 point)
        {
            // An unknown index changes nothing but still recalculates the distance.
            if (index == 0) startPoint = point;
            else if (index == 1) endPoint = point;
            CalculateDistance();
        }

        /// <inheritdoc />
        public override Vector3 Evaluate(float t)
        {
            t = Mathf.Clamp01(t);
            return startPoint + (endPoint - startPoint) * t;
        }

        /// <inheritdoc />
        public override Vector3 EvaluateVelocity(float t)
        {
            // Returns the same vector for every t, the derivative of Evaluate over 0..1; t is not
            // clamped here.
            return endPoint - startPoint;
        }

        /// <inheritdoc />
        public override Vector3 EvaluateAcceleration(float t)
        {
            return Vector3.zero;
        }

        /// <inheritdoc />
        public override Vector3 GetClosestPoint(Vector3 point, int samples = 20)
        {
            // Projects the point onto the line and clamps the result to the segment. From (0,0,0)
            // to (0,0,10), the point (3,0,4) projects to 4 and gives (0,0,4), while (0,0,-2)
            // clamps to 0 and gives the start. samples is unused.
            Vector3 relativePoint = point - startPoint;
            Vector3 direction = endPoint - startPoint;
            float magnitude = direction.magnitude;
            Vector3 normalized = direction;

            // For a near-zero-length segment the direction is left unscaled, so the clamped
            // projection keeps the result at the start for practical purposes.
            if (magnitude > 1e-6f)
            {
                normalized /= magnitude;
            }

            float projection = Vector3.Dot(normalized, relativePoint);
            projection = Mathf.Clamp(projection, 0f, magnitude);
            return startPoint + (normalized * projection);
        }

        /// <inheritdoc />
        public override float GetClosestT(Vector3 point, int samples = 20)
        {
            Vector3 relativePoint = point - startPoint;
            Vector3 direction = endPoint - startPoint;
            float magnitude = direction.magnitude;
            Vector3 normalized = direction;

            if (magnitude > 1e-6f)
            {
                normalized /= magnitude;
            }

            float projection = Vector3.Dot(normalized, relativePoint);
            // The projection as a fraction of the length, clamped to 0..1; in the example above
            // this is 4 / 10 = 0.4. A near-zero-length segment returns 0.
            return magnitude > 1e-6f ? Mathf.Clamp01(projection / magnitude) : 0f;
        }

        /// <inheritdoc />
        public override float AdvanceTimeByDistance(float t, float s)
        {
            // Distance becomes time by dividing by the length, so on a 10-unit line t = 0.2 and s
            // = 3 give 0.5. The result is clamped, so moving past either end stops there instead
            // of wrapping.
            float timeDelta = s / totalDistance;
            return Mathf.Clamp01(t + timeDelta);
        }
    }
}
