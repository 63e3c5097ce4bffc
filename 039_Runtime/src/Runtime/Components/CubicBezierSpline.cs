/*
 * Exposes a serialized CubicBezierCurve as its Spline, creating a default one on first access when
 * the field is null.
 */
using Movement.Splines;
using UnityEngine;

namespace Movement.Components
{
    public class CubicBezierSpline : SplineBehaviour
    {
        [SerializeField] private CubicBezierCurve spline = null;

        public override SplineBase Spline{
            get{
                if (spline == null) spline = new CubicBezierCurve();
                return spline;
            }
        }
    }
}
