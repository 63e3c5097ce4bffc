/*
 * Models a looping Catmull-Rom spline in which the last control point joins back to the first. The
 * times array holds one more entry than there are points, so point i owns the segment from
 * times[i] to times[i+1], and the final segment closes the loop. Evaluate, its two derivatives and
 * SegmentArcLength find a segment and its four neighbouring points the same way, wrapping indices
 * modulo the point count. ArcLength combines partial segment lengths with the cached lengths
 * array, and AdvanceTimeByDistance searches that arc length to turn a distance into a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Movement.Splines
{
    /// <summary>
    /// Represents a Catmull-Rom spline curve. https://en.wikipedia.org/wiki/Catmull%E2%80%93Rom_spline
    /// </summary>
    [Serializable]
    public class ClosedCatmullRom : CatmullRomBase
    {
        /// <inheritdoc />
        public override bool IsLoopable
        {
            get { return true; }
        }

        /// <summary>
        /// Creates a new closed Catmull-Rom spline curve using default values.
        /// </summary>
        public ClosedCatmullRom() { }

        /// <summary>
        /// Creates a new closed Catmull-Rom spline curve using the specified control points.
        /// </summary>
        /// <param name="points">The Catmull-Rom spline's control points. Must be at least 4.</param>
        public ClosedCatmullRom(Vector3[] points) : base(points) { }

        /// <summary>
        /// Creates a new closed Catmull-Rom spline curve using the specified transforms.
        /// </summary>
        /// <param name="transformPoints">The Catmull-Rom spline's control transforms. Must be at least 4.</param>
        /// <param name="local">If true, the control points will be converted to local-space.</param>
        public ClosedCatmullRom(Transform[] transformPoints, bool local) : base(transformPoints, local) { }

        /// <inheritdoc />
        public override void Reset()
        {
            // Default loop: four points on the unit circle in the XZ plane, visited in the order
            // -X, -Z, +X, +Z. Set does not measure the segments, so CalculateDistance follows it.
            Vector3[] points = new Vector3[4];
            points[0] = new Vector3(-1, 0, 0);
            points[1] = new Vector3(0, 0, -1);
            points[2] = new Vector3(1, 0, 0);
            points[3] = new Vector3(0, 0, 1);
            Set(points);
            CalculateDistance();
        }

        /// <inheritdoc />
        public override float WrapTime(float time)
        {
            float start = times[0];
            float end = times[times.Length - 1];
            float range = end - start;
            // Example with times 0..1: 1.25 becomes 0.25, and exactly 1 becomes 0, so the loop's
            // end lands back on its start.
            float result = (time - start) % range;
            // C# remainder keeps the sign of the dividend, so -0.25 stays -0.25 and is shifted up
            // by range to 0.75.
            if (result < 0) result = range + result;
            return result + start;
        }

        /// <inheritdoc />
        public override void Set(Vector3[] points)
        {
            if (points == null) throw new ArgumentNullException("points", "The control points cannot be null.");
            if (points.Length < 4) throw new ArgumentException("The control points must be at least 4.", "points");

            // Build float array from 0-1 (inclusive)
            float[] times = new float[points.Length + 1];
            // With n points there are n+1 evenly spaced times from 0 to 1, the extra one closing
            // the loop; for 4 points they are 0, 0.25, 0.5, 0.75 and 1.
            for (int i = 0; i < times.Length; i++)
            {
                times[i] = (float)i / (times.Length - 1);
            }

            Set(points, times);
        }

        /// <inheritdoc />
        public override void Set(Vector3[] points, float[] times)
        {
            if (points == null) throw new ArgumentNullException("points", "The control points cannot be null.");
            if (times == null) throw new ArgumentNullException("times", "The control point times cannot be null.");
            if (points.Length < 4) throw new ArgumentException("The control points must be at least 4.", "points");
            if (!(times.Length == points.Length + 1)) throw new ArgumentException("The control point times array must be the length of the control point array plus one extra (for the looping end to start segment).", "times");

            // Both arrays are stored by reference, so later edits to the caller's arrays change
            // the spline. lengths gets one zeroed entry per segment, including the closing one,
            // and is not filled here.
            controlPoints = points;
            this.times = times;
            lengths = new float[points.Length];
        }

        /// <inheritdoc />
        public override Vector3 Evaluate(float t)
        {
            t = WrapTime(t);
            int segment = 0;
            // Picks the first segment whose end time is at or past t, falling through to the
            // closing segment if none is. With times 0, 0.25, 0.5, 0.75, 1 and t = 0.6 this is
            // segment 2, and localT = (0.6 - 0.5) / 0.25 = 0.4.
            for (segment = 0; segment < controlPoints.Length - 1; segment++)
            {
                if (t <= times[segment + 1])
                {
                    break;
                }
            }

            float localT = (t - times[segment]) / (times[segment + 1] - times[segment]);

            // Neighbour indices wrap around the array. For 4 points, segment 0 uses 3, 0, 1, 2,
            // and segment 3 uses 2, 3, 0, 1, so the closing segment runs from the last point to
            // the first.
            int index1 = segment > 0 ? segment - 1 : controlPoints.Length - 1;
            int index2 = segment;
            int index3 = (segment + 1) % controlPoints.Length;
            int index4 = (segment + 2) % controlPoints.Length;

            Vector3 a = 3f * controlPoints[index2] - controlPoints[index1] - 3f * controlPoints[index3] + controlPoints[index4];
            Vector3 b = 2f * controlPoints[index1] - 5f * controlPoints[index2] + 4f * controlPoints[index3] - controlPoints[index4];
            Vector3 c = controlPoints[index3] - controlPoints[index1];

            // Horner form of p + 0.5(c·u + b·u² + a·u³) with u = localT. It passes through
            // controlPoints[segment] at u = 0, and the coefficients sum so that it reaches
            // controlPoints[index3] at u = 1.
            return controlPoints[segment] + (0.5f * localT) * (c + localT * (b + localT * a));
        }

        /// <inheritdoc />
        public override Vector3 EvaluateVelocity(float t)
        {
            t = WrapTime(t);
            int segment = 0;
            for (segment = 0; segment < controlPoints.Length - 1; segment++)
            {
                if (t <= times[segment + 1])
                {
                    break;
                }
            }

            float localT = (t - times[segment]) / (times[segment + 1] - times[segment]);

            int index1 = segment > 0 ? segment - 1 : controlPoints.Length - 1;
            int index2 = segment;
            int index3 = (segment + 1) % controlPoints.Length;
            int index4 = (segment + 2) % controlPoints.Length;

            Vector3 a = 3f * controlPoints[index2] - controlPoints[index1] - 3f * controlPoints[index3] + controlPoints[index4];
            Vector3 b = 2f * controlPoints[index1] - 5f * controlPoints[index2] + 4f * controlPoints[index3] - controlPoints[index4];
            Vector3 c = controlPoints[index3] - controlPoints[index1];

            // Derivative of Evaluate's polynomial with respect to localT. It is not divided by the
            // segment's span times[segment+1] - times[segment].
            return (0.5f * c) + localT * (b + (1.5f * localT) * a);
        }

        /// <inheritdoc />
        public override Vector3 EvaluateAcceleration(float t)
        {
            t = WrapTime(t);
            int segment = 0;
            for (segment = 0; segment < controlPoints.Length - 1; segment++)
            {
                if (t <= times[segment + 1])
                {
                    break;
                }
            }

            float localT = (t - times[segment]) / (times[segment + 1] - times[segment]);

            int index1 = segment > 0 ? segment - 1 : controlPoints.Length - 1;
            int index2 = segment;
            int index3 = (segment + 1) % controlPoints.Length;
            int index4 = (segment + 2) % controlPoints.Length;

            Vector3 a = 3f * controlPoints[index2] - controlPoints[index1] - 3f * controlPoints[index3] + controlPoints[index4];
            Vector3 b = 2f * controlPoints[index1] - 5f * controlPoints[index2] + 4f * controlPoints[index3] - controlPoints[index4];

            return b + (3f * localT) * a;
        }

        /// <inheritdoc />
        public override float AdvanceTimeByDistance(float t, float s)
        {
            float resultTime = t;
            float low = t;
            float max = times[times.Length - 1];
            float min = times[0];
            bool forward = true;

            // When the distance reaches or passes the loop end, the stretch up to the end is used
            // up and the rest is advanced again from time 0. For example, with 3 units left before
            // the end, s = 5 continues as s = 2.
            if (s > 0)
            {
                float arcLength = ArcLength(t, max);
                if (s >= arcLength) return AdvanceTimeByDistance(0, s - arcLength);
            }
            else if (s < 0)
            {
                forward = false;
                float arcLength = ArcLength(min, t);
                if (s <= -arcLength) return AdvanceTimeByDistance(max, s + arcLength);
            }
            else
            {
                return resultTime; // Distance is 0
            }

            // Estimate
            resultTime = t + (s * (times[times.Length - 1] - times[0]) / totalDistance); // Normalize and multiply by time range
            // The guess above assumes constant speed. The loop refines it with up to 32 Newton
            // steps, keeping a bracket between low and max going forward, or between min and low
            // going backward.
            for (int i = 0; i < 32; i++)
            {
                // f is the covered arc length minus the wanted distance, negative while resultTime
                // has not gone far enough. Backward, s is negative, so adding it subtracts its
                // size.
                float f = forward ? ArcLength(t, resultTime) - s : ArcLength(resultTime, t) + s;

                if (Mathf.Abs(f) < 0.001f) // We found it!
                {
                    return resultTime;
                }

                if (f < 0) // We are too short
                {
                    low = resultTime;
                }
                else // We are too long
                {
                    if (forward)
                        max = resultTime;
                    else
                        min = resultTime;
                }

                Vector3 fprime = EvaluateVelocity(resultTime);
                float mag = fprime.magnitude;

                // If we hit a bad value bisect instead.
                if (forward)
                {
                    // Each factor is mag times the gap between the Newton target resultTime -
                    // f/mag and one bracket end. A product above the small negative tolerance
                    // means the target is not strictly inside the bracket, so the code bisects
                    // instead. A zero speed makes the product f², which also bisects and avoids
                    // dividing by zero.
                    if (((resultTime - low) * mag - f) * ((resultTime - max) * mag - f) > -0.001f)
                    {
                        resultTime = 0.5f * (low + max);
                    }
                    else
                    {
                        resultTime = resultTime - f / mag;
                    }
                }
                else
                {
                    if (((low - resultTime) * mag - f) * ((min - resultTime) * mag - f) > -0.001f)
                    {
                        resultTime = 0.5f * (low + min);
                    }
                    else
                    {
                        resultTime = resultTime + f / mag;
                    }
                }
            }

            return t;
        }

        /// <inheritdoc />
        protected override void RepairSpline()
        {
            // Pads the spline to four points by stepping one unit at a time along the direction
            // from the second-to-last point to the last. With no points this gives (0,0,-1)
            // through (0,0,-4); with one point p it adds p minus one, two and three units of Z.
            if (controlPoints.Length < 4)
            {
                // We are missing some points, lets add them...
                List<Vector3> newPoints = new List<Vector3>(controlPoints);
                Vector3 lastPoint = newPoints.Count > 0 ? newPoints[newPoints.Count - 1] : Vector3.zero;
                Vector3 secondLastPoint = newPoints.Count > 1 ? newPoints[newPoints.Count - 2] : lastPoint + Vector3.forward;
                Vector3 lastDir = (lastPoint - secondLastPoint).normalized;

                for (int i = controlPoints.Length; i < 4; ++i)
                {
                    Vector3 next = lastPoint + lastDir;
                    lastPoint = next;

                    newPoints.Add(next);
                }

                controlPoints = newPoints.ToArray();
            }

            // Make sure we have a times array of the correct size, otherwise reset it.
            if (!(times.Length == controlPoints.Length + 1))
            {
                // A times array of the wrong size is replaced and rebuilt by
                // SetupTimesByNormalize. A correctly sized one keeps its values.
                times = new float[controlPoints.Length + 1];
                SetupTimesByNormalize();
            }

            // Make sure we have a lengths array of the correct size, otherwise reset it.
            if (!(lengths.Length == controlPoints.Length))
            {
                lengths = new float[controlPoints.Length];
                CalculateDistance();
            }
        }

        /// <inheritdoc />
        protected override float ArcLength(float t1, float t2)
        {
            // t2 is wrapped only when it lies past the end time, so ArcLength(t, end) measures up
            // to the loop's end instead of collapsing to its start.
            float range = times[times.Length - 1] - times[0];
            t1 = t1 % range;
            if (t2 > times[times.Length - 1]) t2 = t2 % range;
            if (t1 < 0) t1 = -t1;
            if (t2 < 0) t2 = -t2;

            if (t1 == t2) // times are the same, no distance.
            {
                return 0.0f;
            }
            else if (t2 < t1) // If our times are out of order, wrap around and count the distance
            {
                // Example with times 0..1: from 0.8 to 0.2 measures 0.8 to 1 plus 0 to 0.2, going
                // round the loop through its closing point.
                float first = ArcLength(t1, times[times.Length - 1]);
                float second = ArcLength(times[0], t2);
                return first + second;
            }

            int segment;
            for (segment = 0; segment < controlPoints.Length - 1; segment++)
            {
                if (t1 <= times[segment + 1])
                {
                    break;
                }
            }

            float localT1 = (t1 - times[segment]) / (times[segment + 1] - times[segment]);

            int endSegment;
            for (endSegment = 0; endSegment < controlPoints.Length - 1; endSegment++)
            {
                if (t2 <= times[endSegment + 1])
                {
                    break;
                }
            }

            float localT2 = (t2 - times[endSegment]) / (times[endSegment + 1] - times[endSegment]);

            if (segment == endSegment)
            {
                return SegmentArcLength(segment, localT1, localT2);
            }

            // Sums the partial start segment, the cached lengths of whole segments in between, and
            // the partial end segment. From 0.1 to 0.6 over times 0, 0.25, 0.5, 0.75, 1 this is
            // segment 0 from 0.4 to 1, then lengths[1], then segment 2 from 0 to 0.4.
            float length = SegmentArcLength(segment, localT1, 1f);

            for (int s = segment + 1; s < endSegment; s++)
            {
                length += lengths[s];
            }

            length += SegmentArcLength(endSegment, 0f, localT2);

            return length;
        }

        /// <inheritdoc />
        protected override float SegmentArcLength(int index, float u1, float u2)
        {
            if (u2 <= u1)
                return 0.0f;

            if (u1 < 0f) u1 = 0f;
            if (u2 > 1f) u2 = 1f;

            int index1 = index > 0 ? index - 1 : controlPoints.Length - 1;
            int index2 = index;
            int index3 = (index + 1) % controlPoints.Length;
            int index4 = (index + 2) % controlPoints.Length;

            float sum = 0.0f;

            Vector3 a = 3f * controlPoints[index2] - controlPoints[index1] - 3f * controlPoints[index3] + controlPoints[index4];
            Vector3 b = 2f * controlPoints[index1] - 5f * controlPoints[index2] + 4f * controlPoints[index3] - controlPoints[index4];
            Vector3 c = controlPoints[index3] - controlPoints[index1];

            // Five-point Gauss–Legendre quadrature of the speed. Each node in x on [-1, 1] is
            // mapped into [u1, u2] and weighted by coefficient, and the sum is scaled by half the
            // interval width. For u1 = 0 and u2 = 1, the node 0 maps to t = 0.5.
            for (int i = 0; i < 5; i++)
            {
                float t = 0.5f * ((u2 - u1) * x[i] + u2 + u1);

                Vector3 e = 0.5f * c + t * (b + 1.5f * t * a);
                sum = sum + (coefficient[i] * e.magnitude);
            }

            sum *= 0.5f * (u2 - u1);

            return sum;
        }

        // Used in ArcLength estimation
        private static readonly float[] x = { 0f, 0.5384693f, -0.5384693f, 0.90617985f, -0.90617985f };
        /// <summary>
        /// Weights paired index by index with the nodes in x. They sum to 2, the width of [-1, 1].
        /// </summary>
        private static readonly float[] coefficient = { 0.5688889f, 0.47862867f, 0.47862867f, 0.23692688f, 0.23692688f };
    }
}
