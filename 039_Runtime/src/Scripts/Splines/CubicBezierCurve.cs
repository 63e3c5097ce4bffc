/*
 * Describes one cubic Bézier segment through four stored points: a start, two shaping controls and
 * an end. Every setter writes the fields and then calls CalculateDistance, so distance data
 * follows each change. Evaluate and its derivatives clamp t to 0..1 and use the Bernstein form
 * directly. The gizmo methods draw the four points either as stored or through a transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Movement.Splines
{
    /// <summary>
    /// Represents a standard cubic bezier curve. https://en.wikipedia.org/wiki/B%C3%A9zier_curve
    /// </summary>
    [Serializable]
    public class CubicBezierCurve : SplineBase
    {
        /// <summary>
        /// The curve's four points, serialized by Unity. Every indexed method uses the order start,
        /// control1, control2, end.
        /// </summary>
        [SerializeField]
        private Vector3 startPoint;
        [SerializeField]
        private Vector3 endPoint;
        [SerializeField]
        private Vector3 control1;
        [SerializeField]
        private Vector3 control2;

        /// <inheritdoc />
        public override int PointCount
        {
            get { return 4; }
        }

        /// <inheritdoc />
        public override IEnumerable<Vector3> Points
        {
            // Yielded in the same index order that GetPoint, SetPoint and the icon selection use.
            get
            {
                yield return startPoint;
                yield return control1;
                yield return control2;
                yield return endPoint;
            }
        }

        /// <summary>
        /// Creates a new cubic bezier curve using default values.
        /// </summary>
        public CubicBezierCurve()
        {
            // Starts from the Reset shape, so the distance data is computed on construction.
            Reset();
        }

        /// <summary>
        /// Creates a new cubic bezier curve using the specified values.
        /// </summary>
        /// <param name="startPoint">The start point position (p0).</param>
        /// <param name="control1">The where the start point tangent meets the end point (p1).</param>
        /// <param name="control2">The where the end point tangent meets the start point (p2).</param>
        /// <param name="endPoint">The end point position (p3).</param>
        public CubicBezierCurve(Vector3 startPoint, Vector3 control1, Vector3 control2, Vector3 endPoint)
        {
            Set(startPoint, control1, control2, endPoint);
        }

        /// <inheritdoc />
        public override void Reset()
        {
            // Default curve lies in the YZ plane, runs 4 units along +Z and has both controls at
            // height 2.
            startPoint = new Vector3(0, 0, 0);
            control1 = new Vector3(0, 2, 1);
            control2 = new Vector3(0, 2, 3);
            endPoint = new Vector3(0, 0, 4);
            CalculateDistance();
        }

        /// <inheritdoc />
        public override Vector3 GetPoint(int index)
        {
            // Any other index, negatives included, returns the zero vector rather than throwing.
            if (index == 0) return startPoint;
            if (index == 1) return control1;
            if (index == 2) return control2;
            if (index == 3) return endPoint;
            return Vector3.zero;
        }

        /// <summary>
        /// Sets the control points of the curve.
        /// </summary>
        /// <param name="startPoint">The start point position (p0).</param>
        /// <param name="control1">The where the start point tangent meets the end point (p1).</param>
        /// <param name="control2">The where the end point tangent meets the start point (p2).</param>
        /// <param name="endPoint">The end point position (p3).</param>
        public void Set(Vector3 startPoint, Vector3 control1, Vector3 control2, Vector3 endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.control1 = control1;
            this.control2 = control2;
            CalculateDistance();
        }

        /// <inheritdoc />
        public override void SetPoint(int index, Vector3 point)
        {
            // An out-of-range index changes no point, but the distance is still recalculated.
            if (index == 0) startPoint = point;
            else if (index == 1) control1 = point;
            else if (index == 2) control2 = point;
            else if (index == 3) endPoint = point;
            CalculateDistance();
        }

        /// <inheritdoc />
        public override void DrawGizmos(Transform transform = null, float controlPointScale = 1f, int steps = 100)
        {
            float scale = controlPointScale * GizmoSphereSize;

            base.DrawGizmos(transform, controlPointScale, steps);

            // A zero or negative scale skips the spheres. With a transform, the local points are
            // drawn at their world positions.
            if (scale > 0f)
            {
                if (transform != null)
                {
                    Vector3 startPos = transform.TransformPoint(startPoint);
                    Vector3 controlPos1 = transform.TransformPoint(control1);
                    Vector3 controlPos2 = transform.TransformPoint(control2);
                    Vector3 endPos = transform.TransformPoint(endPoint);
                    Gizmos.DrawSphere(startPos, scale);
                    Gizmos.DrawSphere(controlPos1, scale);
                    Gizmos.DrawSphere(controlPos2, scale);
                    Gizmos.DrawSphere(endPos, scale);
                }
                else
                {
                    Gizmos.DrawSphere(startPoint, scale);
                    Gizmos.DrawSphere(control1, scale);
                    Gizmos.DrawSphere(control2, scale);
                    Gizmos.DrawSphere(endPoint, scale);
                }
            }
        }

        /// <inheritdoc />
        public override void DrawGizmosWithIcons(string iconName, int selectedIndex = -1, string selectedIconName = null, Transform transform = null, int steps = 100)
        {
            base.DrawGizmosWithIcons(iconName, selectedIndex, selectedIconName, transform, steps);

            Vector3 startPos = startPoint;
            Vector3 controlPos1 = control1;
            Vector3 controlPos2 = control2;
            Vector3 endPos = endPoint;

            if (transform != null)
            {
                startPos = transform.TransformPoint(startPos);
                controlPos1 = transform.TransformPoint(controlPos1);
                controlPos2 = transform.TransformPoint(controlPos2);
                endPos = transform.TransformPoint(endPos);
            }

            // Only the point at selectedIndex uses selectedIconName; the default of -1 matches
            // none, so all four points use iconName.
            Gizmos.DrawIcon(startPos, selectedIndex != 0 ? iconName : selectedIconName, false);
            Gizmos.DrawIcon(controlPos1, selectedIndex != 1 ? iconName : selectedIconName, false);
            Gizmos.DrawIcon(controlPos2, selectedIndex != 2 ? iconName : selectedIconName, false);
            Gizmos.DrawIcon(endPos, selectedIndex != 3 ? iconName : selectedIconName, false);
        }

        /// <inheritdoc />
        public override Vector3 Evaluate(float t)
        {
            // Bernstein form with u = 1 - t. For the default points at t = 0.5 the weights are
            // 0.125, 0.375, 0.375 and 0.125, giving (0, 1.5, 2).
            t = Mathf.Clamp01(t);
            float u = 1 - t;
            return (u * u * u * startPoint) + (3 * u * u * t * control1) + (3 * u * t * t * control2) + (t * t * t * endPoint);
        }

        /// <inheritdoc />
        public override Vector3 EvaluateVelocity(float t)
        {
            t = Mathf.Clamp01(t);
            float u = 1 - t;

            // Derivative of the Bernstein form; at t = 0 it is 3 × (control1 - start), which is
            // (0, 6, 3) for the default points. Because t is clamped, times outside 0..1 return
            // the end tangents.
            return 3f * (u * u * (control1 - startPoint) + 2f * u * t * (control2 - control1) + t * t * (endPoint - control2));
        }

        /// <inheritdoc />
        public override Vector3 EvaluateAcceleration(float t)
        {
            t = Mathf.Clamp01(t);
            float u = 1 - t;

            // Second derivative: the two second differences of the points, blended by u and t.
            return 6f * (u * (control2 - 2f * control1 + startPoint) + t * (endPoint - 2f * control2 + control1));
        }
    }
}
