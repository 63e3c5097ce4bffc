/*
 * Open Catmull-Rom spline over at least four control points, each paired with a time. Set stores
 * points and times, and Evaluate and its derivatives find the segment holding t and expand a
 * per-segment polynomial in the local parameter u. The two end segments use quadratics through
 * three points, while inner segments use the cubic Catmull-Rom form, which needs a neighbour on
 * each side. ArcLength integrates the derivative's magnitude by Gauss-Legendre quadrature, and
 * AdvanceTimeByDistance inverts it with Newton steps guarded by bisection.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Movement.Splines
{
    [Serializable]
    public class OpenCatmullRom : CatmullRomBase
    {
        // Gauss-Legendre quadrature abscissae and weights
        private static readonly float[] gaussAbscissae = { 0.0f, 0.5384693f, -0.5384693f, 0.90617985f, -0.90617985f };
        /// <summary>
        /// Paired by index with the abscissae, these form the five-point rule on [-1, 1], whose
        /// weights sum to 2; SegmentArcLength maps them onto [u1, u2].
        /// </summary>
        private static readonly float[] gaussWeights = { 0.5688889f, 0.47862867f, 0.47862867f, 0.23692688f, 0.23692688f };

        public OpenCatmullRom() { }
        public OpenCatmullRom(Vector3[] points) : base(points) { }
        public OpenCatmullRom(Transform[] transformPoints, bool local) : base(transformPoints, local) { }

        /// <summary>
        /// Replaces the curve with four points in the YZ plane and uniform times; CalculateDistance
        /// runs after Set so totalDistance describes the new points.
        /// </summary>
        public override void Reset()
        {
            Vector3[] points = new Vector3[4];
            points[0] = new Vector3(0, 0, 0);
            points[1] = new Vector3(0, 1, 1);
            points[2] = new Vector3(0, 1.5f, 2);
            points[3] = new Vector3(0, 0, 3);

            Set(points);
            CalculateDistance();
        }

        /// <summary>
        /// Clamps to the range from 0 to the last time instead of looping; anything below times[0]
        /// still evaluates to the first point.
        /// </summary>
        public override float WrapTime(float time)
        {
            float E = times[controlPoints.Length - 1];
            return Mathf.Clamp(time, 0, E);
        }

        public override void Set(Vector3[] points)
        {
            if (points == null)
                throw new ArgumentNullException("points", "The control points cannot be null.");

            if (points.Length < 4)
                throw new ArgumentException("The control points must be at least 4.", "points");

            // Uniform times from 0 to 1; five points give 0, 0.25, 0.5, 0.75 and 1.
            float[] times = new float[points.Length];
            for (int i = 0; i < times.Length; i++)
            {
                times[i] = (float)i / (times.Length - 1);
            }

            Set(points, times);
        }

        /// <summary>
        /// Every check runs before any field is assigned, so a throwing call leaves the previous
        /// curve in place.
        /// </summary>
        public override void Set(Vector3[] points, float[] times)
        {
            if (points == null)
                throw new ArgumentNullException("points", "The control points cannot be null.");

            if (times == null)
                throw new ArgumentNullException("times", "The control point times cannot be null.");

            if (points.Length < 4)
                throw new ArgumentException("The control points must be at least 4.", "points");

            if (times.Length != points.Length)
                throw new ArgumentException("The control point times array must be the same length as the control point array.", "times");

            // The arrays are kept by reference, so later edits by the caller change the curve.
            // Evaluate and ArcLength divide by the gap between neighbouring times, so each time
            // must be larger than the one before.
            this.controlPoints = points;
            this.times = times;
            // One zero-filled slot per segment; ArcLength reads these for whole segments between
            // its ends, so they must be computed before such use.
            this.lengths = new float[points.Length - 1];
        }

        public override Vector3 Evaluate(float t)
        {
            // Outside the time range the curve holds at its end points instead of extrapolating.
            if (t <= times[0])
                return controlPoints[0];

            if (t >= times[controlPoints.Length - 1])
                return controlPoints[controlPoints.Length - 1];

            // After the early returns t lies strictly inside the range, so the scan stops at the
            // first segment whose end time reaches t. Example with times 0, 1/3, 2/3, 1: t = 0.5
            // gives i = 1 and u = 0.5.
            int i = 0;
            for (; i < controlPoints.Length - 1; i++)
            {
                if (t <= times[i + 1])
                    break;
            }

            float Ti = times[i];
            float Ti1 = times[i + 1];
            float u = (t - Ti) / (Ti1 - Ti);

            // First segment is a quadratic through p0, p1 and p2: u = 0 yields p0, and u = 1
            // yields p0 + 0.5(b + c) = p1.
            if (i == 0)
            {
                Vector3 c = controlPoints[0] - 2 * controlPoints[1] + controlPoints[2];
                Vector3 b = 4 * controlPoints[1] - 3 * controlPoints[0] - controlPoints[2];
                return controlPoints[0] + 0.5f * u * (b + u * c);
            }
            else if (i >= controlPoints.Length - 1)
            {
                return controlPoints[controlPoints.Length - 1];
            }
            else if (i == controlPoints.Length - 2)
            {
                // Last segment is a quadratic through the final three points that reaches the last
                // point exactly at u = 1.
                i = controlPoints.Length - 2;
                Vector3 c = controlPoints[i - 1] - 2 * controlPoints[i] + controlPoints[i + 1];
                Vector3 b = controlPoints[i + 1] - controlPoints[i - 1];
                return controlPoints[i] + 0.5f * u * (b + u * c);
            }
            else
            {
                // Inner segment, needing points i-1 to i+2: the cubic p_i + 0.5(b u + c u² + d u³)
                // in Horner form passes through p_i at u = 0 and p_(i+1) at u = 1. With four
                // points only i = 1 lands here.
                Vector3 d = 3 * controlPoints[i] - controlPoints[i - 1] - 3 * controlPoints[i + 1] + controlPoints[i + 2];
                Vector3 c = 2 * controlPoints[i - 1] - 5 * controlPoints[i] + 4 * controlPoints[i + 1] - controlPoints[i + 2];
                Vector3 b = controlPoints[i + 1] - controlPoints[i - 1];
                return controlPoints[i] + 0.5f * u * (b + u * (c + u * d));
            }
        }

        /// <summary>
        /// Returns the derivative with respect to the segment's local u, term by term from the
        /// polynomials in Evaluate.
        /// </summary>
        public override Vector3 EvaluateVelocity(float t)
        {
            if (t <= times[0])
            {
                // Before the start this is the first segment's slope at u = 0, so a direction
                // stays defined there.
                Vector3 d = 4 * controlPoints[1] - 3 * controlPoints[0] - controlPoints[2];
                return 0.5f * d;
            }
            else if (t >= times[controlPoints.Length - 1])
            {
                // Past the end this is the last segment's slope at u = 1.
                int i = controlPoints.Length - 2;
                Vector3 c = controlPoints[i - 1] - 2 * controlPoints[i] + controlPoints[i + 1];
                Vector3 b = controlPoints[i + 1] - controlPoints[i - 1];
                return 0.5f * b + c;
            }

            int j = 0;
            for (; j < controlPoints.Length - 1; j++)
            {
                if (t <= times[j + 1])
                    break;
            }

            float Tj = times[j];
            float Tj1 = times[j + 1];
            float u = (t - Tj) / (Tj1 - Tj);

            if (j == 0)
            {
                Vector3 c = controlPoints[0] - 2 * controlPoints[1] + controlPoints[2];
                Vector3 d = 4 * controlPoints[1] - 3 * controlPoints[0] - controlPoints[2];
                return 0.5f * d + u * c;
            }
            else if (j >= controlPoints.Length - 1)
            {
                j = controlPoints.Length - 2;
                Vector3 c = controlPoints[j - 1] - 2 * controlPoints[j] + controlPoints[j + 1];
                Vector3 b = controlPoints[j + 1] - controlPoints[j - 1];
                return 0.5f * b + c;
            }
            else if (j == controlPoints.Length - 2)
            {
                j = controlPoints.Length - 2;
                Vector3 c = controlPoints[j - 1] - 2 * controlPoints[j] + controlPoints[j + 1];
                Vector3 b = controlPoints[j + 1] - controlPoints[j - 1];
                return 0.5f * b + u * c;
            }
            else
            {
                Vector3 d = 3 * controlPoints[j] - controlPoints[j - 1] - 3 * controlPoints[j + 1] + controlPoints[j + 2];
                Vector3 c = 2 * controlPoints[j - 1] - 5 * controlPoints[j] + 4 * controlPoints[j + 1] - controlPoints[j + 2];
                Vector3 b = controlPoints[j + 1] - controlPoints[j - 1];
                // The cubic's derivative 0.5(b + 2c u + 3d u²) is rewritten as 0.5b + u(c + 1.5u
                // d).
                return 0.5f * b + u * (c + 1.5f * u * d);
            }
        }

        public override Vector3 EvaluateAcceleration(float t)
        {
            // Second derivative in u is the constant c on the quadratic end segments and c + 3u d
            // on inner cubics; outside the range it takes the nearest end segment's value.
            if (t <= times[0])
            {
                Vector3 d = controlPoints[0] - 2 * controlPoints[1] + controlPoints[2];
                return d;
            }
            else if (t >= times[controlPoints.Length - 1])
            {
                int i = controlPoints.Length - 2;
                Vector3 c = controlPoints[i - 1] - 2 * controlPoints[i] + controlPoints[i + 1];
                return c;
            }

            int j = 0;
            for (; j < controlPoints.Length - 1; j++)
            {
                if (t <= times[j + 1])
                    break;
            }

            float Tj = times[j];
            float Tj1 = times[j + 1];
            float u = (t - Tj) / (Tj1 - Tj);

            if (j == 0)
            {
                Vector3 c = controlPoints[0] - 2 * controlPoints[1] + controlPoints[2];
                return c;
            }
            else if (j >= controlPoints.Length - 2)
            {
                j = controlPoints.Length - 2;
                Vector3 c = controlPoints[j - 1] - 2 * controlPoints[j] + controlPoints[j + 1];
                return c;
            }
            else
            {
                Vector3 d = 3 * controlPoints[j] - controlPoints[j - 1] - 3 * controlPoints[j + 1] + controlPoints[j + 2];
                Vector3 c = 2 * controlPoints[j - 1] - 5 * controlPoints[j] + 4 * controlPoints[j + 1] - controlPoints[j + 2];
                return c + 3 * u * d;
            }
        }

        /// <summary>
        /// Finds the time reached after travelling arc length s from t, forwards for positive s and
        /// backwards for negative s. start and end hold the last and first times and tighten as
        /// bracket bounds, while M is the opposite bound. A request past either end returns that
        /// end's time, and s = 0 returns t.
        /// </summary>
        public override float AdvanceTimeByDistance(float t, float s)
        {
            float M = t;
            float start = times[times.Length - 1];
            float end = times[0];
            bool forward = true;

            if (s > 0)
            {
                float arcLength = ArcLength(t, start);
                if (s >= arcLength)
                    return start;
            }
            else if (s < 0)
            {
                forward = false;
                float arcLength = ArcLength(end, t);
                if (s <= -arcLength)
                    return end;
            }
            else
            {
                return M;
            }

            // The first guess assumes uniform speed: with a time span of 1, totalDistance 10 and s
            // = 2, T starts at t + 0.2.
            float T = t + s * (times[times.Length - 1] - times[0]) / totalDistance;
            int maxEfforts = 32; // prevent hanging, limit to 32 cycles to guess appropriate time within threshold
            for (int i = 0; i < maxEfforts; i++)
            {
                // determine error to see if our guess is good enough
                float calcDist = forward ? ArcLength(t, T) - s : ArcLength(T, t) + s;
                // T is accepted once the arc from t differs from |s| by less than 0.001.
                if (Mathf.Abs(calcDist) < 0.001f)
                {
                    return T;
                }

                // we'll use these positions to determine if the guess is out of bounds in the next if-statement bloc.
                if (calcDist < 0)
                {
                    // shift the minimum closer
                    M = T;
                }
                else
                {
                    if (forward) // shift the maximum closer
                        start = T;
                    else
                        end = T;
                }

                // determine derivative at "t" by 1st derivative position function
                float deriv = EvaluateVelocity(T).magnitude;
                if (forward)
                {
                    // (T - M)·deriv - calcDist equals deriv·(newT - M) for the Newton step newT =
                    // T - calcDist/deriv. The product is therefore negative only when newT falls
                    // strictly inside the bracket; otherwise the midpoint is used.
                    if (((T - M) * deriv - calcDist) * ((T - start) * deriv - calcDist) > -0.001f)
                    {
                        T = 0.5f * (M + start); // out of bounds, use bisection method
                    }
                    else
                    {
                        T -= calcDist / deriv; // guess is good, but won't be exact, we'll keep approximating, but first we'll shift it to the new guess
                    }
                }
                else // backwards
                {
                    // Mirrors the forward test with the step T + calcDist/deriv, because the arc
                    // here is measured from T up to t.
                    if (((M - T) * deriv - calcDist) * ((end - T) * deriv - calcDist) > -0.001f)
                    {
                        T = 0.5f * (M + end); // out of bounds, use bisection method
                    }
                    else
                    {
                        T += calcDist / deriv; // guess is good, but won't be exact, we'll keep approximating, but first we'll shift it to the new guess
                    }
                }
            }

            // shouldn't be able to properly reach here, if we needed better precision then we could always up the efforts, but it would use more processing.
            return t; // unchanged return, invalid
        }

        /// <summary>
        /// Brings stored data back to a usable state: pads to four points, then rebuilds times and
        /// segment lengths whenever their sizes disagree with the point count.
        /// </summary>
        protected override void RepairSpline()
        {
            if (controlPoints.Length < 4)
            {
                List<Vector3> newPoints = new List<Vector3>(controlPoints);
                // Missing points continue in unit steps along the direction from the second-last
                // to the last point. With no points this adds (0,0,-1) through (0,0,-4); with one
                // point p it adds p - Z, p - 2Z and p - 3Z.
                var last = newPoints.Count > 0 ? newPoints[newPoints.Count - 1] : Vector3.zero;
                var secondLast = newPoints.Count > 1 ? newPoints[newPoints.Count - 2] : last + Vector3.forward;
                var dir = (last - secondLast).normalized;
                for (var i = controlPoints.Length; i < 4; i++)
                {
                    var newp = last + dir;
                    last = newp;
                    newPoints.Add(newp);
                }
                controlPoints = newPoints.ToArray();
            }

            if (times.Length != controlPoints.Length)
            {
                // Resized to the point count before SetupTimesByNormalize refills it.
                times = new float[controlPoints.Length];
                SetupTimesByNormalize();
            }

            if (lengths.Length != controlPoints.Length - 1)
            {
                // One slot per segment, then refilled by CalculateDistance with 100 samples.
                lengths = new float[controlPoints.Length - 1];
                CalculateDistance(100);
            }
        }

        /// <summary>
        /// Clamps both times to the range, finds each end's segment and local parameter, then adds
        /// the partial first segment, the stored lengths of segments strictly between, and the
        /// partial last segment. Equal or reversed times give 0.
        /// </summary>
        protected override float ArcLength(float t1, float t2)
        {
            if (t2 <= t1)
                return 0f;

            if (t1 < times[0]) t1 = times[0];
            if (t2 > times[controlPoints.Length - 1]) t2 = times[controlPoints.Length - 1];

            int i = 0;
            for (; i < controlPoints.Length - 1; i++)
            {
                if (t1 <= times[i + 1])
                    break;
            }

            float u1 = (t1 - times[i]) / (times[i + 1] - times[i]);

            int j = 0;
            for (; j < controlPoints.Length - 1; j++)
            {
                if (t2 <= times[j + 1])
                    break;
            }

            float u2 = (t2 - times[j]) / (times[j + 1] - times[j]);
            float arcLength;

            // With times 0, 1/3, 2/3, 1, t1 = 0.5 and t2 = 0.9 give i = 1, u1 = 0.5, j = 2 and u2
            // = 0.7. The result is SegmentArcLength(1, 0.5, 1) plus SegmentArcLength(2, 0, 0.7),
            // with no whole segment between.
            if (i == j)
            {
                arcLength = SegmentArcLength(i, u1, u2);
            }
            else
            {
                arcLength = SegmentArcLength(i, u1, 1.0f);
                for (int k = i + 1; k < j; k++)
                {
                    arcLength += lengths[k];
                }
                arcLength += SegmentArcLength(j, 0.0f, u2);
            }

            return arcLength;
        }

        /// <summary>
        /// Integrates the derivative's magnitude between u1 and u2, clamped to [0, 1], for one
        /// segment.
        /// </summary>
        protected override float SegmentArcLength(int index, float u1, float u2)
        {
            if (u2 <= u1)
                return 0f;

            if (u1 < 0) u1 = 0;
            if (u2 > 1) u2 = 1;

            float i = 0;
            Vector3 c, b, a;

            // Names follow the derivative, not Evaluate. On end segments the speed is 0.5b + u c;
            // on inner segments a, b and c are the linear, quadratic and cubic coefficients that
            // Evaluate calls b, c and d.
            if (index == 0)
            {
                c = controlPoints[0] - 2 * controlPoints[1] + controlPoints[2];
                b = 4 * controlPoints[1] - 3 * controlPoints[0] - controlPoints[2];
                a = Vector3.zero;
            }
            else if (index >= controlPoints.Length - 2)
            {
                index = controlPoints.Length - 2;
                c = controlPoints[index - 1] - 2 * controlPoints[index] + controlPoints[index + 1];
                b = controlPoints[index + 1] - controlPoints[index - 1];
                a = Vector3.zero;
            }
            else
            {
                c = 3 * controlPoints[index] - controlPoints[index - 1] - 3 * controlPoints[index + 1] + controlPoints[index + 2];
                b = 2 * controlPoints[index - 1] - 5 * controlPoints[index] + 4 * controlPoints[index + 1] - controlPoints[index + 2];
                a = controlPoints[index + 1] - controlPoints[index - 1];
            }

            // Gauss-Legendre quadrature
            for (int j = 0; j < 5; j++)
            {
                // Maps each abscissa from [-1, 1] onto [u1, u2]; the abscissa 0 lands at the
                // midpoint, for example 0.5 for the whole segment.
                float u = 0.5f * ((u2 - u1) * gaussAbscissae[j] + u2 + u1);
                Vector3 dY;

                if (index == 0 || index >= controlPoints.Length - 2)
                {
                    dY = 0.5f * b + u * c;
                }
                else
                {
                    dY = 0.5f * a + u * (b + 1.5f * u * c);
                }

                i += ((gaussWeights[j] * dY.magnitude));
            }

            // Scales by half the interval width, the factor of that mapping; over [0, 1] the
            // weights summing to 2 give a constant speed its exact length.
            i *= 0.5f * (u2 - u1);
            return i;
        }
    }
}
