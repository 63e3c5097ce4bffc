using UnityEngine;

namespace Movement.Components
{
    public class SplineFollower : MonoBehaviour
    {
        public delegate void FollowerDelegate(SplineFollower follower);
        public static event FollowerDelegate FollowerReachedDestination
        {
            add => followerReachedDestinationInvoker += value;
            remove => followerReachedDestinationInvoker -= value;
        }

        public enum RotationModes
        {
            None,
            Forward,
            ForwardUp,
            LookAt,
            Camera
        }

        private const float DistanceUpdateTimer = 1f;
        private const float AbsoluteMinSpeed = 0.1f;

        [Tooltip("If we start moving directly without a call.")]
        [SerializeField]
        private bool startEnabled = false;

        [Tooltip("The spline to use for movement.")]
        [SerializeField]
        private SplineBehaviour spline = null;

        [Tooltip("The spline to use for LookAt rotation mode.")]
        [SerializeField]
        private SplineBehaviour lookAtSpline = null;

        [Tooltip("If the follower should move in a constant speed, rather than variable speed.")]
        [SerializeField]
        private bool constantSpeed = false;

        [Tooltip("The speed.")]
        [SerializeField]
        private float speed = 1f;

        [Tooltip("The rotation mode.")]
        [SerializeField]
        private RotationModes rotationMode = RotationModes.None;
        
        [Tooltip("The time it takes to rotate to the destination.")]
        [SerializeField]
        private float rotationTime = 0.4f;

        [Tooltip("If acceleration and deacceleration should be used.")]
        [SerializeField]
        private bool useAcceleration = false;

        [Tooltip("The acceleration speed.")]
        [SerializeField]
        private float acceleration = 1f;

        private static FollowerDelegate followerReachedDestinationInvoker;

        private bool isRunning = false;
        private float time = 0f;
        private float currentSpeed = 0f;
        private bool splineIsLoopable = false;

        // Distance calculation
        private float currentDistance = 0f;
        private float totalDistance = 0f;
        private float nextDistanceUpdate = 0f;
        // Rotation time
        private Vector3 rotFwdVel = Vector3.zero;
        private Vector3 rotUpVel = Vector3.zero;

        /// <summary>
        /// Gets or sets the spline.
        /// </summary>
        public SplineBehaviour Spline
        {
            get => spline;
            set
            {
                spline = value;
                OnChangedSpline();
            }
        }

        /// <summary>
        /// Gets or sets the look at spline.
        /// </summary>
        public SplineBehaviour LookAtSpline
        {
            get => lookAtSpline;
            set => lookAtSpline = value;
        }

        /// <summary>
        /// Gets or sets if this follower should move in constant speed (not variable).
        /// </summary>
        public bool ConstantSpeed
        {
            get => constantSpeed;
            set
            {
                constantSpeed = value;
                OnChangedSpline();
            }
        }

        /// <summary>
        /// Gets or sets the movement speed. The speed will accelerate towards this value. 
        /// The movement direction is also based on the sign of this value.
        /// </summary>
        public float Speed
        {
            get => speed;
            set => speed = value;
        }

        /// <summary>
        /// Gets or sets if this follower should accelerate towards the target speed (true), or instantly use the 
        /// target speed (false)
        /// </summary>
        public bool UseAcceleration
        {
            get => useAcceleration;
            set => useAcceleration = value;
        }

        /// <summary>
        /// Gets or sets the acceleration. This value should be positive and is the speed per second that
        /// the current speed is accelerating or deaccelerating when <see cref="UseAcceleration"/> is true.
        /// </summary>
        public float Acceleration
        {
            get => acceleration;
            set => acceleration = value;
        }

        /// <summary>
        /// Gets or sets the rotation mode. If None, rotation is ignored, however it might still occur if this object
        /// is a child of another.
        /// </summary>
        public RotationModes RotationMode
        {
            get => rotationMode;
            set => rotationMode = value;
        }

        /// <summary>
        /// Gets or sets the rotation time, that is, the time it takes to slerp towards the destination rotation.
        /// A higher value results in a slower slerp, a lower value in a faster slerp.
        /// </summary>
        public float RotationTime
        {
            get => rotationTime;
            set => rotationTime = value;
        }

        /// <summary>
        /// Gets or sets the spline time for this follower in the range [0, 1]. If the spline is loopable it may exceed 1,
        /// in such a case, the time will automatically be wrapped by the spline itself. If it isn't loopable, the time 
        /// will clamp between [0, 1].
        /// </summary>
        public float SplineTime
        {
            get => time;
            set
            {
                time = WrapTime(value);
                OnChangedSpline();
            }
        }

        /// <summary>
        /// Gets if this component is running (moving), see <see cref="StartMoving"/> and <see cref="StopMoving"/>.
        /// </summary>
        public bool IsRunning
        {
            get => isRunning;
        }

        /// <summary>
        /// Starts the spline movement.
        /// </summary>
        public void StartMoving()
        {
            if (!isRunning)
            {
                isRunning = true;
            }
        }

        /// <summary>
        /// Stops the spline movement, if it is currently moving.
        /// </summary>
        public void StopMoving()
        {
            if (isRunning)
            {
                isRunning = false;
            }
        }

        /// <summary>
        /// Wrapss the specified time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        private float WrapTime(float time)
        {
            if (spline != null)
            {
                return spline.WrapTime(time);
            }

            return Mathf.Clamp01(time);
        }

        /// <summary>
        /// Called when something changed in the spline or how it evaluates.
        /// </summary>
        private void OnChangedSpline()
        {
            if (spline != null)
            {
                splineIsLoopable = spline.IsLoopable;
                if (constantSpeed) currentDistance = spline.DistanceBetweenTimes(0f, time);
                else currentDistance = 0f;
                totalDistance = spline.TotalDistance;
                nextDistanceUpdate = DistanceUpdateTimer;
            }
            else
            {
                splineIsLoopable = false;
                currentDistance = 0f;
                totalDistance = 0f;
            }
        }

        /// <summary>
        /// Updates this follower transform according to time and rotation mode.
        /// </summary>
        /// <param name="dt">The delta time.</param>
        private void UpdateTransform(float dt)
        {
            // Position
            Vector3 point = spline.EvaluatePoint(time);
            transform.position = point;

            // Rotation
            switch (rotationMode)
            {
                case RotationModes.Forward:
                    {
                        Vector3 forward = spline.EvaluateForward(time);
                        Quaternion targetRotation = Quaternion.LookRotation(forward);
                        transform.rotation = MathHelp.QuaternionSmoothDamp(transform.rotation, targetRotation, ref rotFwdVel, rotationTime);
                    }
                    break;
                case RotationModes.ForwardUp:
                    {
                        Vector3 forward = spline.EvaluateForward(time);
                        Vector3 up = spline.EvaluateUp(time);
                        Quaternion targetRotation = Quaternion.LookRotation(forward, up);
                        transform.rotation = MathHelp.QuaternionSmoothDamp(transform.rotation, targetRotation, ref rotFwdVel, ref rotUpVel, rotationTime);
                    }
                    break;
                case RotationModes.LookAt:
                    {
                        if (lookAtSpline != null)
                        {
                            Vector3 lookAtPos = lookAtSpline.EvaluatePoint(time);
                            transform.rotation = Quaternion.LookRotation(lookAtPos - point);
                        }
                    }
                    break;
                case RotationModes.Camera:
                    {
                        // If this component is a camera, we forward the camera spline rotations
                        Quaternion targetRotation = spline.EvaluateRotation(time);
                        transform.rotation = MathHelp.QuaternionSmoothDamp(transform.rotation, targetRotation, ref rotFwdVel, ref rotUpVel, rotationTime);
                    }
                    break;
            }
        }

        /// <summary>
        /// Called when this component has come to a stop from moving (without calling <see cref="StopMoving"/> first - 
        /// such as when it reaches its destination).
        /// </summary>
        private void OnReachedDestination()
        {
            var invoker = followerReachedDestinationInvoker;
            if (invoker != null)
            {
                invoker.Invoke(this);
            }
        }

        /// <summary>
        /// Called at the start after Awake.
        /// </summary>
        private void Start()
        {
            OnChangedSpline();

            if (spline != null)
            {
                // Sync position to spline
                UpdateTransform(100000f);

                if (startEnabled)
                {
                    StartMoving();
                }
            }
        }

        /// <summary>
        /// Called every frame.
        /// </summary>
        private void Update()
        {
            if (spline != null && (isRunning || (useAcceleration && currentSpeed != 0f)))
            {
                float dt = Time.deltaTime;

                if (useAcceleration)
                {
                    float target = isRunning ? speed : 0f;
                    if (currentSpeed > target)
                    {
                        currentSpeed -= acceleration * dt;
                        if (currentSpeed < target) currentSpeed = target;
                    }
                    else if (currentSpeed < target)
                    {
                        currentSpeed += acceleration * dt;
                        if (currentSpeed > target) currentSpeed = target;
                    }
                    
                    if(!splineIsLoopable)
                    {
                        // Deacceleration in the end, don't break the time
                        // This is quirky, however it gets the job done for now.

                        float remainingTimeOrDistance;
                        if(constantSpeed)
                        {
                            if(speed > 0f) remainingTimeOrDistance = totalDistance - currentDistance;
                            else remainingTimeOrDistance = currentDistance;
                        }
                        else
                        {
                            if (speed > 0f) remainingTimeOrDistance = 1f - time;
                            else remainingTimeOrDistance = time;
                        }

                        // We have to be able to stop to a point by negativly adding speed towards the point we're going
                        // s = (vt)/2
                        float absSpeed = Mathf.Abs(currentSpeed);
                        float absRemainingTime = remainingTimeOrDistance / absSpeed;
                        float minDeaccelerationTimeOrDistance = absSpeed / acceleration;
                        if (absRemainingTime < minDeaccelerationTimeOrDistance)
                        {
                            // Reached deacceleration time or distance, slow down smoothly towards the end.
                            float absDeacceleratingTarget = currentSpeed * (absRemainingTime / minDeaccelerationTimeOrDistance);
                            if(currentSpeed > 0f)
                            {
                                if(absDeacceleratingTarget < AbsoluteMinSpeed) absDeacceleratingTarget = AbsoluteMinSpeed;
                                if(currentSpeed > absDeacceleratingTarget) currentSpeed = absDeacceleratingTarget;
                            }
                            else
                            {
                                if(absDeacceleratingTarget > -AbsoluteMinSpeed) absDeacceleratingTarget = -AbsoluteMinSpeed;
                                if(currentSpeed < absDeacceleratingTarget) currentSpeed = absDeacceleratingTarget;
                            }
                        }
                    }
                }
                else
                {
                    currentSpeed = speed;
                }

                if (constantSpeed)
                {
                    // Constant speed, move from current spline position
                    // but find the closest distance on the spline (cannot be precise, if fast speed)
                    float unitDist = currentSpeed * dt;
                    time = spline.AdvanceTimeByDistance(time, unitDist);

                    nextDistanceUpdate -= dt;
                    if (nextDistanceUpdate > 0f)
                    {
                        // Estimate new current distance based on unit distance
                        currentDistance += unitDist;
                        // Wrap around
                        if (currentDistance < 0f) currentDistance += totalDistance;
                        else if (currentDistance > totalDistance) currentDistance -= totalDistance;
                    }
                    else
                    {
                        // Accumulative error every iteration, perfectly sync on certain time interval
                        nextDistanceUpdate += DistanceUpdateTimer;
                        currentDistance = spline.DistanceBetweenTimes(0f, time);
                    }
                }
                else
                {
                    // Move with speed, move from current spline time
                    time += currentSpeed * dt;
                    time = WrapTime(time);
                }
                
                // Have we reached the end?
                if (!splineIsLoopable && (
                    (speed >= 0f && time >= 1f) || 
                    (speed < 0f && time <= 0f)))
                {
                    isRunning = false;
                    currentSpeed = 0f;
                    OnReachedDestination();
                }

                UpdateTransform(dt);
            }
        }
    }
}
