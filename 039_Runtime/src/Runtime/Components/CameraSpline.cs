/*
 * Exposes a serialized CameraCatmullRom curve as its Spline, creating a default one on first
 * access when the field is null.
 */
using Movement.Splines;
using UnityEngine;

namespace Movement.Components
{
    public class CameraSpline : SplineBehaviour
    {
        [SerializeField] private CameraCatmullRom spline = null;

        public override SplineBase Spline {
            get{
                if (spline == null) spline = new CameraCatmullRom();
                return spline;
            }
        }
    }
}
