namespace Movement.Components
{
    using Movement.Splines;
    using UnityEngine;

    /// <summary>
    /// An open catmull rom spline.
    /// </summary>
    public class OpenCatmullRomSpline : SplineBehaviour
    {
        /// <summary>
        /// Gets the spline to operate on.
        /// </summary>
        public override SplineBase Spline
        {
            get
            {
                if (this.spline == null)
                {
                    this.spline = new OpenCatmullRom();
                }

                return this.spline;
            }
        }

        /// <summary>
        /// The open catmull rom spline.
        /// </summary>
        [SerializeField]
        private OpenCatmullRom spline = null;
    }
}
