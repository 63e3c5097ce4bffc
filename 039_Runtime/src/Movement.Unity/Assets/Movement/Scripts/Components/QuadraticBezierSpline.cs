namespace Movement.Components
{
    using Movement.Splines;
    using UnityEngine;

    /// <summary>
    /// A quadratic bezier spline.
    /// </summary>
    public class QuadraticBezierSpline : SplineBehaviour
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
                    this.spline = new QuadraticBezierCurve();
                }

                return this.spline;
            }
        }

        /// <summary>
        /// The quadratic bezier curve.
        /// </summary>
        [SerializeField]
        private QuadraticBezierCurve spline = null;
    }
}
