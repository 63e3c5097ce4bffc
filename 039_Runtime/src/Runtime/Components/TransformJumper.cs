using Movement.Splines;
using UnityEngine;
using UnityEngine.AI;

namespace Movement.Components
{
    /// <summary>
    /// This component jumps the transform of its gameobject towards a destination over a path created by a quadratic
    /// bezier curve with three points; The start (at the object), the middle and the end (at the destination).
    /// The middle is basically the start and end point averaged out, with a vertical height offset of the object.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Movement/Transform Jumper")]
    public class TransformJumper : MonoBehaviour
    {
        /// <summary>
        /// Receives the position when Jump was called and the position after landing.
        /// </summary>
        public delegate void FinishedJumpDelegate(Vector3 startPosition, Vector3 endPosition);
        public event FinishedJumpDelegate OnFinishedJump
        {
            add => onFinishedJumpInvoker += value;
            remove => onFinishedJumpInvoker -= value;
        }

        private FinishedJumpDelegate onFinishedJumpInvoker;

        [SerializeField]
        [Tooltip("The jump destination.")]
        private Vector3 destination = Vector3.zero;

        [SerializeField]
        [Tooltip("If rotation is ignored for this component. If this is enabled, this component will not take control over the rotation.")]
        private bool ignoreRotation = false;

        [SerializeField]
        [Tooltip("The desired rotation.")]
        private Quaternion desiredRotation = Quaternion.identity;

        [SerializeField]
        [Tooltip("The jump height.")]
        private float jumpHeight = 2f;

        [SerializeField]
        [HideInInspector]
        [Tooltip("If the speed is constant, the time the jump takes will adjust to the given speed and height. If not, the speed of the jump will instead adjust to the given time and height.")]
        private bool constantSpeed = true;

        [SerializeField]
        [HideInInspector]
        [Tooltip("The jump time (in seconds).")]
        [Range(0.1f, 10f)]
        private float jumpTime = 1f;

        [SerializeField]
        [HideInInspector]
        [Tooltip("The factor to multiply the speed with. 1 is the default speed, 0.5 twice as slow, 2 is twice as fast.")]
        [Range(0.1f, 5f)]
        private float jumpSpeedFactor = 1f;

        /// <summary>
        /// Update moves the object only while this is true.
        /// </summary>
        private bool isJumping = false;
        private Vector3 latestJumpStartPosition;

        // Temporary data
        private Transform tmpTransform = null;
        private bool tmpConstantSpeed = true;
        private float tmpTime = 0f;
        private float tmpSpeedFactor = 0f;
        private float tmpTimer = 0f;
        // Jumping
        private QuadraticBezierCurve jumpCurve = null;
        private bool useRotation = false;
        private Quaternion fromRot = Quaternion.identity;
        private Quaternion toRot = Quaternion.identity;
        private GroundMover deactivatedGroundMover = null;

        /// <summary>
        /// Gets the destination.
        /// </summary>
        public Vector3 Destination => destination;

        /// <summary>
        /// Gets if the rotation is ignored in jumping.
        /// </summary>
        public bool IgnoreRotation => ignoreRotation;

        /// <summary>
        /// Gets the desired rotation of the destination.
        /// </summary>
        public Quaternion DesiredRotation => desiredRotation;

        /// <summary>
        /// Gets the jump height.
        /// </summary>
        public float JumpHeight => jumpHeight;

        /// <summary>
        /// Gets if the speed of the jump is constant.
        /// </summary>
        public bool ConstantSpeed => constantSpeed;

        /// <summary>
        /// Gets the jump time. This is only used if <see cref="ConstantSpeed"/> is disabled.
        /// </summary>
        public float JumpTime => jumpTime;

        /// <summary>
        /// Gets the jump speed factor. This is only used if <see cref="ConstantSpeed"/> is enabled.
        /// </summary>
        public float JumpSpeedFactor => jumpSpeedFactor;
        
        /// <summary>
        /// Jumps towards the destination.
        /// </summary>
        public void Jump()
        {
            Jump(destination, ignoreRotation, desiredRotation, jumpHeight, jumpTime, constantSpeed, jumpSpeedFactor);
        }

        /// <summary>
        /// Jumps towards a destination. This uses a variable speed.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="ignoreRotation">If we should ignore rotation.</param>
        /// <param name="desiredRotation">The desired rotation after jumping.</param>
        /// <param name="jumpHeight">The jump height.</param>
        /// <param name="jumpTime">The jump time.</param>
        public void Jump(Vector3 destination, bool ignoreRotation, Quaternion desiredRotation, float jumpHeight, float jumpTime)
        {
            // The speed factor is unused on the timed path, so 0 is only a placeholder.
            Jump(destination, ignoreRotation, desiredRotation, jumpHeight, jumpTime, false, 0f);
        }

        /// <summary>
        /// Jumps towards a destination. This uses a constant speed.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="ignoreRotation">If we should ignore rotation.</param>
        /// <param name="desiredRotation">The desired rotation after jumping.</param>
        /// <param name="jumpHeight">The jump height.</param>
        /// <param name="jumpSpeedFactor">The jump speed factor.</param>
        public void JumpWithSpeed(Vector3 destination, bool ignoreRotation, Quaternion desiredRotation, float jumpHeight, float jumpSpeedFactor)
        {
            // The jump time is unused on the constant-speed path.
            Jump(destination, ignoreRotation, desiredRotation, jumpHeight, 0f, true, jumpSpeedFactor);
        }

        /// <summary>
        /// Jumps towards a destination
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="ignoreRotation">If we should ignore rotation.</param>
        /// <param name="desiredRotation">The desired rotation after jumping.</param>
        /// <param name="jumpHeight">The jump height.</param>
        /// <param name="jumpTime">The jump time.</param>
        /// <param name="constantSpeed">If the jump should be constant in speed.</param>
        /// <param name="jumpSpeedFactor">The jump speed factor.</param>
        public void Jump(Vector3 destination, 
            bool ignoreRotation,
            Quaternion desiredRotation, 
            float jumpHeight, 
            float jumpTime, 
            bool constantSpeed, 
            float jumpSpeedFactor)
        {
            // Use temporary data in this separation,
            // in case the different components overrides data on the serialized fields
            // and that these methods are used to override those.

            isJumping = true;
            // Kept separately so the finish event can report it even after the transform has
            // moved.
            latestJumpStartPosition = transform.position;
            tmpTransform = transform;
            tmpTime = jumpTime;
            tmpConstantSpeed = constantSpeed;
            tmpSpeedFactor = jumpSpeedFactor;
            tmpTimer = 0f;

            // Disable navmesh position & rotation
            NavMeshAgent navAgent = transform.GetComponent<NavMeshAgent>();
            if(navAgent != null)
            {
                // The agent must stop steering and stop writing the transform, or it would fight
                // the positions set in Update.
                navAgent.isStopped = true;
                navAgent.updatePosition = false;
                navAgent.updateRotation = false;
            }

            // Disable spline follower
            SplineFollower follower = tmpTransform.GetComponent<SplineFollower>();
            if (follower != null)
            {
                // The follower is stopped here and is not restarted when the jump finishes.
                follower.StopMoving();
            }

            // Disable ground mover until landing
            GroundMover groundMover = tmpTransform.GetComponent<GroundMover>();
            if(groundMover != null && groundMover.IsActive)
            {
                // Only a mover that was active is remembered, so FinishJump never activates one
                // that was already off.
                deactivatedGroundMover = groundMover;
                groundMover.IsActive = false;
            }

            // The rotation is interpolated with the same progress fraction as the position, so it
            // arrives exactly on landing.
            useRotation = !ignoreRotation;
            if (useRotation)
            {
                // Interpolate rotation
                fromRot = tmpTransform.rotation;
                toRot = desiredRotation;
            }

            // Jumping
            Vector3 startPoint = tmpTransform.position;
            Vector3 endPoint = destination;
            // A quadratic Bezier reaches only half the control point's offset at t = 0.5 (0.25·P0
            // + 0.5·P1 + 0.25·P2). So the control point is raised by twice the height. With
            // jumpHeight 2 and a level start and end, the control point is 4 above the midpoint
            // and the peak is 2 above it.
            Vector3 middlePoint = Vector3.Lerp(startPoint, endPoint, 0.5f) + new Vector3(0f, jumpHeight * 2f, 0f);
            jumpCurve = new QuadraticBezierCurve(startPoint, middlePoint, endPoint);
        }

        /// <summary>
        /// Finishes the jump.
        /// </summary>
        private void FinishJump()
        {
            // Last moment ground mover placement
            if (deactivatedGroundMover != null)
            {
                // The ground mover is reactivated before the agent is warped and before the event
                // fires.
                deactivatedGroundMover.IsActive = true;
            }
            // Cleared so a later jump cannot reactivate a mover from an earlier jump.
            deactivatedGroundMover = null;

            // Re-enable navmesh position & rotation
            NavMeshAgent navAgent = transform.GetComponent<NavMeshAgent>();
            if (navAgent != null)
            {
                // With updatePosition off, the agent did not follow the jump. Warping it to the
                // landing spot before re-enabling updates keeps it from pulling the transform back
                // toward its old position.
                navAgent.Warp(transform.position);
                navAgent.updatePosition = true;
                navAgent.updateRotation = true;
                navAgent.isStopped = false;
            }

            // We're finished
            isJumping = false;

            // Fire jump event
            if (onFinishedJumpInvoker != null) onFinishedJumpInvoker(latestJumpStartPosition, transform.position);
        }

        /// <summary>
        /// Called every frame.
        /// </summary>
        private void Update()
        {
            if (isJumping)
            {
                if (tmpTransform != null)
                {
                    if (tmpConstantSpeed)
                    {
                        // Progress grows by speedFactor per second, so the jump lasts 1 /
                        // speedFactor seconds whatever its length or height. A factor of 2 lands
                        // in 0.5 s. A factor of 0 never reaches 1, so the jump never finishes.
                        tmpTimer += Time.deltaTime * tmpSpeedFactor;
                        Vector3 newPosition = jumpCurve.Evaluate(tmpTimer);
                        tmpTransform.position = newPosition;
                        if (useRotation)
                        {
                            tmpTransform.rotation = Quaternion.Lerp(fromRot, toRot, tmpTimer);
                        }

                        if (tmpTimer >= 1f) FinishJump();
                    }
                    else
                    {
                        tmpTimer += Time.deltaTime;
                        // A jump time of 0 or less fails this test on the first frame and lands
                        // immediately.
                        if (tmpTimer < tmpTime)
                        {
                            // Progress is the elapsed fraction of the jump time. With a jump time
                            // of 2, after 0.5 s it is 0.25.
                            float time = (tmpTimer / tmpTime);
                            Vector3 jumpPosition = jumpCurve.Evaluate(time);
                            tmpTransform.position = jumpPosition;
                            if (useRotation)
                            {
                                tmpTransform.rotation = Quaternion.Lerp(fromRot, toRot, time);
                            }
                        }
                        else
                        {
                            // On the last frame the object snaps to t = 1, so it lands exactly at
                            // the destination whatever the frame timing.
                            Vector3 lastPosition = jumpCurve.Evaluate(1f);
                            tmpTransform.position = lastPosition;
                            if (useRotation)
                            {
                                tmpTransform.rotation = Quaternion.Lerp(fromRot, toRot, 1f);
                            }

                            FinishJump();
                        }
                    }
                }
                else
                {
                    // Ends the jump anyway, so the agent and ground mover are restored and the
                    // event still fires.
                    FinishJump();
                }
            }
        }
    }
}
