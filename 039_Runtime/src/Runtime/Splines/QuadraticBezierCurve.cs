/*
 * Models a quadratic Bezier curve from three serialized points: start, control and end. Position,
 * first derivative and second derivative come from the Bernstein form, with t clamped to 0..1.
 * Reset, Set and SetPoint each end by calling the base CalculateDistance, which samples Evaluate,
 * so the cached total distance stays in step with the points. The gizmo methods let the base class
 * draw the sampled polyline first, then mark the three points, optionally mapped through a
 * transform.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Movement.Splines
{
    [Serializable]
    public class QuadraticBezierCurve : SplineBase
    {
        [SerializeField] private Vector3 startPoint;
        [SerializeField] private Vector3 control;
        [SerializeField] private Vector3 endPoint;

        public override int PointCount => 3;

        public override IEnumerable<Vector3> Points
        {
            get
            {
                yield return startPoint;
                yield return control;
                yield return endPoint;
            }
        }

        public QuadraticBezierCurve() => Reset();

        public QuadraticBezierCurve(Vector3 start, Vector3 control, Vector3 end) => Set(start, control, end);

        public override void Reset()
        {
            startPoint = new Vector3(0, 0, 0);
            control = new Vector3(0, 2, 2);
            endPoint = new Vector3(0, 0, 4);
            // CalculateDistance samples Evaluate over these fields, so it must run only after all
            // three are assigned.
            CalculateDistance();
        }

        public override Vector3 GetPoint(int index)
        {
            if (index == 0) return startPoint;
            else if (index == 1) return control;
            else if (index == 2) return endPoint;
            // Indices other than 0, 1 and 2 yield the origin instead of throwing.
            return Vector3.zero;
        }

        public void Set(Vector3 startPoint, Vector3 control, Vector3 endPoint)
        {
            this.startPoint = startPoint;
            this.control = control;
            this.endPoint = endPoint;
            CalculateDistance();
        }

        public override void SetPoint(int index, Vector3 point)
        {
            if (index == 0) startPoint = point;
            else if (index == 1) control = point;
            else if (index == 2) endPoint = point;
            // An out-of-range index changes no point but still recomputes the distance.
            CalculateDistance();
        }

        public override void DrawGizmos(Transform transform = null, float controlPointScale = 1, int steps = 100)
        {
            // controlPointScale only decides whether spheres are drawn: a scale of zero or less
            // skips them, while the spheres themselves always use the fixed GizmoSphereSize.
            float controlPointSize = controlPointScale * GizmoSphereSize;
            base.DrawGizmos(transform, controlPointScale, steps);

            if (controlPointSize > 0)
            {
                if (transform != null)
                {
                    var a = transform.TransformPoint(startPoint);
                    var b = transform.TransformPoint(control);
                    var c = transform.TransformPoint(endPoint);
                    Gizmos.DrawSphere(a, GizmoSphereSize);
                    Gizmos.DrawSphere(b, GizmoSphereSize);
                    Gizmos.DrawSphere(c, GizmoSphereSize);
                }
                else
                {
                    Gizmos.DrawSphere(startPoint, GizmoSphereSize);
                    Gizmos.DrawSphere(control, GizmoSphereSize);
                    Gizmos.DrawSphere(endPoint, GizmoSphereSize);
                }
            }
        }

        public override void DrawGizmosWithIcons(string iconName, int selectedIndex = -1,
            string selectedIconName = null, Transform transform = null,
            int steps = 100)
        {
            base.DrawGizmosWithIcons(iconName, selectedIndex, selectedIconName, transform, steps);

            var start = startPoint;
            var mid = control;
            var end = endPoint;

            if (transform != null)
            {
                start = transform.TransformPoint(start);
                mid = transform.TransformPoint(mid);
                end = transform.TransformPoint(end);
            }

            // Only the point whose index equals selectedIndex gets selectedIconName; the default
            // of -1 matches none of the three.
            Gizmos.DrawIcon(start, selectedIndex != 0 ? iconName : selectedIconName, false);
            Gizmos.DrawIcon(mid, selectedIndex != 1 ? iconName : selectedIconName, false);
            Gizmos.DrawIcon(end, selectedIndex != 2 ? iconName : selectedIconName, false);
        }

        public override Vector3 Evaluate(float t)
        {
            // Inputs outside 0..1 clamp to the end points. Example: t = 0.5 gives oneMinusT = 0.5,
            // weighting start, control and end by 0.25, 0.5 and 0.25.
            t = Mathf.Clamp01(t);
            float oneMinusT = 1f - t;
            return
                oneMinusT * oneMinusT * startPoint +
                2f * oneMinusT * t * control +
                t * t * endPoint;
        }

        public override Vector3 EvaluateVelocity(float t)
        {
            t = Mathf.Clamp01(t);
            // This is the derivative of Evaluate: at t = 0 it gives 2(control − start), and at t =
            // 1 it gives 2(end − control).
            return 2f * startPoint * (t - 1f) - 2f * control * (2f * t - 1f) + 2f * endPoint * t;
        }

        public override Vector3 EvaluateAcceleration(float t)
        {
            t = Mathf.Clamp01(t);
            // The second derivative of a quadratic is constant, so the clamped t does not affect
            // the result.
            return 2f * startPoint - 4f * control + 2f * endPoint;
        }
    }
}
