namespace Movement.Components
{
    using Movement.Splines;
    using UnityEngine;

    /// <summary>
    /// A linear spline.
    /// </summary>
    public class LinearSpline : SplineBehaviour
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
                    this.spline = new LinearCurve();
                }

                return this.spline;
            }
        }

        /// <summary>
        /// The linear curve for this spline.
        /// </summary>
        [SerializeField]
        private LinearCurve spline = null;
    }
}
