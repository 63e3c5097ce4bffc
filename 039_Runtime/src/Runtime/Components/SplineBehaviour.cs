using Movement.Splines;
using System.Collections.Generic;
using UnityEngine;

namespace Movement.Components
{
    /// <summary>
    /// Base for components that expose a spline. When optimized, the spline's own coordinates are
    /// used unchanged and the transform is ignored. Otherwise every result is converted from the
    /// spline's local space through this transform.
    /// </summary>
    public abstract class SplineBehaviour : MonoBehaviour
    {
        public abstract SplineBase Spline { get; }

        public bool RenderGizmos
        {
            get => renderGizmos;
            set => renderGizmos = value;
        }

        public bool IsOptimized
        {
            get => optimized;
            set => optimized = value;
        }

        public string GizmoIconName
        {
            get => gizmoIconName;
            set => gizmoIconName = value;
        }

        public string SelectedGizmoIconName
        {
            get => selectedGizmoIconName;
            set => selectedGizmoIconName = value;
        }

        public int SelectedPointIndex
        {
            get => selectedPointIndex;
            set => selectedPointIndex = value;
        }

        public bool IsLoopable
        {
            // Every property and method below falls back to a neutral value when Spline is null,
            // instead of throwing.
            get => (Spline != null) ? Spline.IsLoopable : false;
        }

        /// <summary>
        /// The total distance.
        /// </summary>
        public float TotalDistance
        {
            get => (Spline != null) ? Spline.TotalDistance : 0f;
        }

        /// <summary>
        /// The count of points.
        /// </summary>
        public int PointCount
        {
            get => (Spline != null) ? Spline.PointCount : 0;
        }

        /// <summary>
        /// Gets the points in worldspace.
        /// </summary>
        public virtual IEnumerable<Vector3> Points
        {
            // This is a lazy iterator, so the transform is read when the caller enumerates the
            // points, not when the property is accessed.
            get
            {
                SplineBase spline = Spline;
                if (spline != null)
                {
                    IEnumerable<Vector3> points = spline.Points;
                    if (optimized)
                    {
                        foreach (var point in points)
                        {
                            yield return point;
                        }
                    }
                    else
                    {
                        foreach (var point in points)
                        {
                            yield return transform.TransformPoint(point);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the component is reset in the editor.
        /// </summary>
        protected void Reset()
        {
            // Unlike the other members, this does not check for null, so Spline must be non-null
            // whenever the editor resets the component.
            Spline.Reset();
        }

        /// <summary>
        /// Called when gizmos should be drawn.
        /// </summary>
        protected void OnDrawGizmos()
        {
            if (renderGizmos)
            {
                SplineBase spline = Spline;
                if (spline != null)
                {
                    // A null transform makes the spline draw its points as they are, matching how
                    // the evaluate methods treat optimized splines.
                    Transform t = optimized ? null : transform;
                    Gizmos.color = gizmoColor;

                    if (string.IsNullOrEmpty(gizmoIconName))
                    {
                        spline.DrawGizmos(t);
                    }
                    else
                    {
                        spline.DrawGizmosWithIcons(gizmoIconName, selectedPointIndex, selectedGizmoIconName, t);
                    }
                }
            }
        }

        /// <summary>
        /// Called when selected gizmos are drawn.
        /// </summary>
        protected void OnDrawGizmosSelected()
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                Transform t = optimized ? null : transform;
                // Selected gizmos are always white and are drawn even when RenderGizmos is off.
                Gizmos.color = Color.white;

                if (string.IsNullOrEmpty(gizmoIconName))
                {
                    spline.DrawGizmos(t);
                }
                else
                {
                    spline.DrawGizmosWithIcons(gizmoIconName, selectedPointIndex, selectedGizmoIconName, t);
                }
            }
        }

        /// <summary>
        /// Wrapss a time parameter. If the spline is loopable, then the time will be wrapped, otherwise clamped between [0, 1].
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        public float WrapTime(float time)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                return spline.WrapTime(time);
            }

            // With no spline, the time is passed through unchanged, neither wrapped nor clamped.
            return time;
        }

        /// <summary>
        /// Gets the distance between two time parameters.
        /// </summary>
        /// <param name="t1">The first time.</param>
        /// <param name="t2">The second time.</param>
        /// <returns></returns>
        public float DistanceBetweenTimes(float t1, float t2)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                return spline.DistanceBetweenTimes(t1, t2);
            }

            // With no spline, the distance is 0 and AdvanceTimeByDistance returns t unchanged, so
            // no movement happens.
            return 0f;
        }

        /// <summary>
        /// Advances the time forward or backwards based on a distance.
        /// </summary>
        /// <param name="t">The time.</param>
        /// <param name="s">The distance accumulator.</param>
        /// <returns></returns>
        public float AdvanceTimeByDistance(float t, float s)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                return spline.AdvanceTimeByDistance(t, s);
            }

            return t;
        }

        /// <summary>
        /// Evaluates a point at a certain time in worldspace.
        /// </summary>
        /// <param name="t">A time parameter in the range [0, 1] or greater if loopable.</param>
        /// <returns>The point.</returns>
        public Vector3 EvaluatePoint(float t)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.Evaluate(t);
                }
                else
                {
                    Vector3 point = spline.Evaluate(t);
                    return transform.TransformPoint(point);
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Evaluates the velocity at a certain time in worldspace.
        /// </summary>
        /// <param name="t">A time parameter in the range [0, 1] or greater if loopable.</param>
        /// <returns>The velocity.</returns>
        public Vector3 EvaluateVelocity(float t)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.EvaluateVelocity(t);
                }
                else
                {
                    Vector3 velocity = spline.EvaluateVelocity(t);
                    // MultiplyVector applies rotation and scale but no translation, as a
                    // derivative requires. With a uniform scale of 2, a local velocity of length 3
                    // becomes 6 in world space.
                    return transform.localToWorldMatrix.MultiplyVector(velocity);
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Evaluates the acceleration at a certain time in worldspace.
        /// </summary>
        /// <param name="t">A time parameter in the range [0, 1] or greater if loopable.</param>
        /// <returns>The acceleration.</returns>
        public Vector3 EvaluateAcceleration(float t)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.EvaluateAcceleration(t);
                }
                else
                {
                    Vector3 acceleration = spline.EvaluateAcceleration(t);
                    return transform.localToWorldMatrix.MultiplyVector(acceleration);
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Evaluates the rotation at a certain time in worldspace.
        /// </summary>
        /// <param name="t">A time parameter in the range [0, 1] or greater if loopable.</param>
        /// <returns>The rotation.</returns>
        public Quaternion EvaluateRotation(float t)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.EvaluateRotation(t);
                }
                else
                {
                    Quaternion rotation = spline.EvaluateRotation(t);
                    // Composes the transform's world rotation with the spline's local rotation.
                    // Scale does not affect it.
                    return transform.rotation * rotation;
                }
            }

            return Quaternion.identity;
        }

        /// <summary>
        /// Evaluates the forward vector at a certain time in worldspace.
        /// </summary>
        /// <param name="t">A time parameter in the range [0, 1] or greater if loopable.</param>
        /// <returns>The forward vector.</returns>
        public Vector3 EvaluateForward(float t)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.EvaluateForward(t);
                }
                else
                {
                    Vector3 forward = spline.EvaluateForward(t);
                    // TransformDirection applies rotation only and keeps the vector's length, so
                    // unit directions stay unit length under any scale.
                    return transform.TransformDirection(forward);
                }
            }

            // With no spline, the directions fall back to the world axes, so callers always
            // receive a usable frame.
            return Vector3.forward;
        }

        /// <summary>
        /// Evaluates the up vector at a certain time in worldspace.
        /// </summary>
        /// <param name="t">A time parameter in the range [0, 1] or greater if loopable.</param>
        /// <returns>The up vector.</returns>
        public Vector3 EvaluateUp(float t)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.EvaluateUp(t);
                }
                else
                {
                    Vector3 up = spline.EvaluateUp(t);
                    return transform.TransformDirection(up);
                }
            }

            return Vector3.up;
        }

        /// <summary>
        /// Evaluates the right vector at a certain time in worldspace.
        /// </summary>
        /// <param name="t">A time parameter in the range [0, 1] or greater if loopable.</param>
        /// <returns>The right vector.</returns>
        public Vector3 EvaluateRight(float t)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.EvaluateRight(t);
                }
                else
                {
                    Vector3 right = spline.EvaluateRight(t);
                    return transform.TransformDirection(right);
                }
            }

            return Vector3.right;
        }

        /// <summary>
        /// Gets the closest point to this point on the spline in worldspace.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="samples">The amount of samples to find the point.</param>
        /// <returns></returns>
        public Vector3 GetClosestPoint(Vector3 point, int samples = 100)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.GetClosestPoint(point, samples);
                }
                else
                {
                    // The query point is moved into the spline's local space for the search, and
                    // the result is moved back to world space.
                    Vector3 closest = spline.GetClosestPoint(transform.InverseTransformPoint(point), samples);
                    return transform.TransformPoint(closest);
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Gets the time for the closest point to this point on the spline.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="samples">The amount of samples to find the point.</param>
        /// <returns></returns>
        public float GetClosestT(Vector3 point, int samples = 100)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                // The returned time is the same in both spaces, so only the query point needs
                // converting.
                return spline.GetClosestT(optimized ? point : transform.InverseTransformPoint(point), samples);
            }

            return 0f;
        }

        /// <summary>
        /// Gets the closest distance from the spline to this point.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="samples"></param>
        /// <returns></returns>
        public float GetDistanceFromPoint(Vector3 point, int samples = 100)
        {
            SplineBase spline = Spline;
            if (spline != null)
            {
                if (optimized)
                {
                    return spline.GetDistanceFromPoint(point, samples);
                }
                else
                {
                    // Measured in world space between the query point and the world-space closest
                    // point, so the result includes the transform's scale.
                    return Vector3.Distance(point, GetClosestPoint(point, samples));
                }
            }

            return 0f;
        }

        /// <summary>
        /// Defaults to true, so a new component ignores its transform until this is turned off.
        /// </summary>
        [Tooltip("If this spline is optimized.")]
        [SerializeField]
        private bool optimized = true;
        [Tooltip("The color of the gizmos.")]
        [SerializeField]
        private Color gizmoColor = Color.cyan;
        // Gizmo settings
        private bool renderGizmos = false;
        /// <summary>
        /// These gizmo settings are not serialized, so they return to these defaults whenever the
        /// component is reloaded.
        /// </summary>
        private string gizmoIconName = null;
        private string selectedGizmoIconName = null;
        private int selectedPointIndex = -1;
    }
}
