/*
 * Exposes a serialized ClosedCatmullRom curve as its Spline, creating a default one on first
 * access when the field is null.
 */
using Movement.Splines;
using UnityEngine;

namespace Movement.Components
{
    public class ClosedCatmullRomSpline : SplineBehaviour
    {
        [SerializeField] private ClosedCatmullRom spline = null;

        public override SplineBase Spline {
            get{
                if (spline == null) spline = new ClosedCatmullRom();
                return spline;
            }
        }
    }
}
