using System;
using UnityEngine;
using System.Collections.Generic;

namespace Movement.Splines
{
    [Serializable]
    public abstract class SplineBase
    {
        public const float GizmoSphereSize = 0.2f;

        [SerializeField] protected float totalDistance = 0;

        public virtual float WrapTime(float time) => Mathf.Clamp01(time);

        public void CalculateDistance() => CalculateDistance(100);

        public virtual void CalculateDistance(int samples)
        {
            float step = 1f / (samples - 1);

            Vector3 last = Evaluate(0);
            float total = 0;

            for (int i = 1; i < samples; i++)
            {
                var t = i * step;
                var next = Evaluate(t);
                total += Vector3.Distance(last, next);
                last = next;
            }

            totalDistance = total;
        }

        public virtual float DistanceBetweenTimes(float t1, float t2)
        {
            float step = (t2 - t1) / 9;

            Vector3 last = Evaluate(t1);
            float total = 0;

            for (int i = 1; i < 10; i++)
            {
                var t = t1 + i * step;
                var next = Evaluate(t);
                total += Vector3.Distance(last, next);
                last = next;
            }

            return total;
        }

        public virtual void DrawDebug(Color color, float duration, int steps = 100)
        {
            float step = 1f / (steps - 1);

            Vector3 last = Evaluate(0);

            for (int i = 1; i < steps; i++)
            {
                float t = i * step;
                var next = Evaluate(t);
                Debug.DrawLine(last, next, color, duration);
                last = next;
            }
        }

        public virtual void DrawGizmos(Transform transform = null, float controlPointScale = 1, int steps = 100)
        {
            float step = 1f / (steps - 1);

            Vector3 last = Evaluate(0);

            if (transform != null)
                last = transform.TransformPoint(last);

            for (int i = 1; i < steps; i++)
            {
                float t = i * step;
                var next = Evaluate(t);

                if (transform != null)
                    next = transform.TransformPoint(next);

                Gizmos.DrawLine(last, next);
                last = next;
            }
        }

        public virtual void DrawGizmosWithIcons(string iconName, int selectedIndex = -1,
            string selectedIconName = null, Transform transform = null,
            int steps = 100)
        {
            float step = 1f / (steps - 1);

            Vector3 last = Evaluate(0);

            if (transform != null)
                last = transform.TransformPoint(last);

            for (int i = 1; i < steps; i++)
            {
                float t = i * step;
                var next = Evaluate(t);

                if (transform != null)
                    next = transform.TransformPoint(next);

                Gizmos.DrawLine(last, next);
                last = next;
            }
        }

        public virtual Quaternion GetPointRotation(int index)
        {
            return Quaternion.identity;
        }

        public virtual void SetPointRotation(int index, Quaternion rotation)
        {
        }

        public virtual Quaternion EvaluateRotation(float t)
        {
            return Quaternion.identity;
        }

        public Vector3 EvaluateForward(float t)
        {
            var velocity = EvaluateVelocity(t);
            return velocity.normalized;
        }

        public Vector3 EvaluateRight(float t)
        {
            var velocity = EvaluateVelocity(t);
            var acceleration = EvaluateAcceleration(t);
            return Vector3.Cross(velocity, acceleration).normalized;
        }

        public Vector3 EvaluateUp(float t)
        {
            var forward = EvaluateForward(t);
            var right = EvaluateRight(t);
            return Vector3.Cross(right, forward);
        }

        public virtual Vector3 GetClosestPoint(Vector3 point) => GetClosestPoint(point, 100);

        public virtual Vector3 GetClosestPoint(Vector3 point, int samples)
        {
            var pos = GetClosestT(point, samples);
            return Evaluate(pos);
        }

        public virtual float GetClosestT(Vector3 point) => GetClosestT(point, 100);

        public virtual float GetClosestT(Vector3 point, int samples)
        {
            float closestT = 0;
            float minDistance = float.MaxValue;
            float step = 1f / (samples - 1);

            for (int i = 0; i < samples; i++)
            {
                var t = i * step;
                var pos = Evaluate(t);
                var distance = (pos - point).sqrMagnitude;

                if (distance < minDistance)
                {
                    closestT = t;
                    minDistance = distance;
                }
            }

            return closestT;
        }

        public float GetDistanceFromPoint(Vector3 point) => GetDistanceFromPoint(point, 100);

        public float GetDistanceFromPoint(Vector3 point, int samples)
        {
            var closestPoint = GetClosestPoint(point, samples);
            return (point - closestPoint).magnitude;
        }

        public virtual float AdvanceTimeByDistance(float t, float s)
        {
            float M = t;
            float start = 1;
            float end = 0;
            bool forward = true;
            if (s > 0)
            {
                float arcLength = DistanceBetweenTimes(t, start);
                if (s >= arcLength)
                    return start;
            }
            else if (s < 0)
            {
                forward = false;
                float arcLength = DistanceBetweenTimes(end, t);
                if (s <= -arcLength)
                    return end;
            }
            else
            {
                return M;
            }
            float ratio = s / totalDistance;
            float T = t + ratio; // guess
            int maxEfforts = 32; // prevent hanging, limit to 32 cycles to guess appropriate time within threshold
            for (int i = 0; i < maxEfforts; i++)
            {
                // determine error to see if our guess is good enough
                float calcDist = forward ? DistanceBetweenTimes(t, T) - s : DistanceBetweenTimes(T, t) + s;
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

                // determine derivative at t by 1st derivative position function
                float deriv = EvaluateVelocity(T).magnitude;
                if (forward)
                {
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
        /// Total number of points in the list of control points.
        /// </summary>
        public abstract int PointCount
        {
            get;
        }

        /// <summary>
        /// Retrieves all the control points that define the curve.
        /// </summary>
        public abstract IEnumerable<Vector3> Points { get; }

        /// <summary>
        /// Resets the state of the curve and returns it to its default state.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Retrieves the position of a control point at the specified index.
        /// </summary>
        /// <param name="index">The index of the control point.</param>
        /// <returns>The position of the control point at index.</returns>
        public abstract Vector3 GetPoint(int index);

        /// <summary>
        /// Sets the position of a control point at the specified index.
        /// </summary>
        /// <param name="index">The index of the control point.</param>
        /// <param name="point">The position of the control point at index.</param>
        public abstract void SetPoint(int index, Vector3 point);

        /// <summary>
        /// Evaluates the position of the curve, which is defined by the control points, at the specified time.
        /// </summary>
        /// <param name="t">The current time on the curve, represented as a value between 0-1.</param>
        /// <returns>The position in world space at the specified time on the curve.</returns>
        public abstract Vector3 Evaluate(float t);

        /// <summary>
        /// Evaluates the velocity of the curve, which is defined by the control points, at the specified time.
        /// </summary>
        /// <param name="t">The current time on the curve, represented as a value between 0-1.</param>
        /// <returns>The velocity in world space at the specified time on the curve.</returns>
        public abstract Vector3 EvaluateVelocity(float t);

        /// <summary>
        /// Evaluates the acceleration of the curve, which is defined by the control points, at the specified time.
        /// </summary>
        /// <param name="t">The current time on the curve, represented as a value between 0-1.</param>
        /// <returns>The acceleration in world space at the specified time on the curve.</returns>
        public abstract Vector3 EvaluateAcceleration(float t);

        /// <summary>
        /// Retrieves all the optional rotations used to create the curve if the curve theoretically handles
        /// rotations. Per definition a curve does not theoretically handle rotations, since it's just a point
        /// in space.
        /// </summary>
        public virtual IEnumerable<Quaternion> Rotations => null;

        /// <summary>
        /// The estimated total distance in world space of the curve.
        /// </summary>
        public float TotalDistance => totalDistance;

        /// <summary>
        /// True if the curve can loop, otherwise false.
        /// A curve has a 'start' and a 'end' positions, that can optionally be connected using this option.
        /// </summary>
        public virtual bool IsLoopable => false;

        /// <summary>
        /// True if the curve incorporates rotations, otherwise false.
        /// If true, you can expect the <see cref="Rotations"/> property to be fully
        /// implemented.
        /// </summary>
        public virtual bool IncludesRotations => false;
    }
}
