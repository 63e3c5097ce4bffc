using UnityEngine;

namespace LearningPath
{
    /// <summary>
    /// This class represents a middle man between us and the camera.
    /// It ensures that the camera follows our wishes imposed on the camera.
    /// without us knowing how camera works.
    /// </summary>
    [AddComponentMenu("Learning Path/Camera Controller")]
    public class LearningPathCameraController : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The maximum orthographic size camera can have when tracking bounds.")]
        private float cameraMaxOrthographicSize = 22.0f;
        [SerializeField]
        [Tooltip("Amount of seconds it will take interpolating to position.")]
        private float moveToTargetTime = 2.0f;

        [SerializeField]
        [Tooltip("Learning path camera instance.")]
        private LearningPathCamera learningPathCamera;

        private Vector3 targetPosition = Vector3.zero;

        private bool relativeMovement = false;
        private bool relativeMovementInFrame = false;
        private Vector3 previousRelativeMovement = Vector3.zero;
        private Vector3 relativeMovementLocation = Vector3.zero;
        private Vector3 relativeMovementVelocity = Vector3.zero;
        [SerializeField]
        [Tooltip("Amount of seconds before camera is moved back after being moved using relative movement (camera drag).")]
        private float relativeMovementResetTime = 3.0f;
        private float relativeMovementTimer = 0.0f;
        [SerializeField]
        [Tooltip("Friction coefficient used for slowing down the relative movement velocity.")]
        private float relativeMovementFriction = 0.12f;

        /// <summary>
        /// Returns the learning path camera instance.
        /// </summary>
        public LearningPathCamera LearningPathCamera
        {
            get { return learningPathCamera; }
        }

        /// <summary>
        /// Sets position where the camera will move to. The camera will be teleported to instantly when entering a now scene,
        /// Otherwise interpolated into position.
        /// </summary>
        public Vector3 TargetPosition 
        { 
            get { return targetPosition; } 
            set {
                targetPosition = value;
                learningPathCamera.MoveToTarget(targetPosition, moveToTargetTime);
            } 
        }

        /// <summary>
        /// Change the camera location by relative amt in world space.
        /// This will also override previous camera targets until a set amount of time has passed,
        /// after which the camera will move back to its previously set target.
        /// </summary>
        public void MoveRelative(Vector3 relativeWorldMovement) 
        {
            relativeMovement = true;
            relativeMovementLocation = learningPathCamera.Position;
            relativeMovementLocation += relativeWorldMovement;
            relativeMovementVelocity = relativeWorldMovement / Time.deltaTime;

            previousRelativeMovement = relativeWorldMovement;
            relativeMovementInFrame = true;
        }

        /// <summary>
        /// Track the camera to match and contain specified bounds. Camera is placed in the center of bounds,
        /// orthographic size of the camera is determined by the largest coordinate. Camera is also culled to contain within the bounds.
        /// </summary>
        /// <param name="bounds">Bounds for the camera to match and try to encapsulate.</param>
        /// <param name="time">Movement time. If zero camera is placed into the position instantly.</param>
        public void TrackBounds(Bounds bounds, float time)
        {
            Bounds culled = bounds;
            float x = culled.extents.x * 2.0f;
            float z = culled.extents.z * 2.0f;

            float aspectRatio = (float)Screen.width / Screen.height;

            float bigger = z;
            float biggerWidth = bigger * aspectRatio;

            if (x > biggerWidth)
            {
                bigger = x / aspectRatio;
            }

            float biggerOrtho = bigger * 0.5f;
            
            // Because the camera cannot be larger than max, we have to cull it.
            if (biggerOrtho > cameraMaxOrthographicSize)
            {
                biggerOrtho = cameraMaxOrthographicSize;
            }

            learningPathCamera.MoveToTarget(culled.center, biggerOrtho, time);

        }

        /// <summary>
        /// Combines an array of bounds.
        /// </summary>
        public Bounds CombineBounds(Bounds[] bounds)
        {
            Bounds returnBounds = new Bounds();
            for (int i = bounds.Length, j = 0; j < i; j++)
            {
                Bounds bound = bounds[j];

                if (j != 0)
                {
                    returnBounds.Encapsulate(bound);
                }
                else
                {
                    returnBounds = bound;
                }
            }
            return returnBounds;
        }

        /// <summary>
        /// Called when this instance awakes.
        /// Move camera to the default location instantly without interpolation (time of 0)
        /// </summary>
        private void Awake()
        {
            learningPathCamera.MoveToTarget(targetPosition, 0.0f);
        }

        /// <summary>
        /// Called every frame, keeps track of the camera relative movement.
        /// </summary>
        private void Update()
        {
            TrackRelativeMovement();
        }

        /// <summary>
        /// Tracks the relative movement. 
        /// </summary>
        private void TrackRelativeMovement()
        {
            if (!relativeMovement) { return; }

            learningPathCamera.MoveToTarget(relativeMovementLocation, 0.0f);

            // If there is no movement this frame.
            if (!relativeMovementInFrame)
            {
                // we slow down over time.
                Vector3 friction = relativeMovementVelocity * relativeMovementFriction;
                relativeMovementVelocity -= friction * Time.deltaTime;
                relativeMovementLocation += relativeMovementVelocity * Time.deltaTime;

                // if there is still some movement left.
                if (relativeMovementVelocity.magnitude > 0.02f)
                {
                    relativeMovementTimer = 0.0f;
                }
            }

            // Check to see if we want to reset to default position after certain amount of time after relative move.
            if (relativeMovementResetTime != 0.0f)
            {
                // Check to see if we've exceeded the move back time.
                relativeMovementTimer += Time.deltaTime;
                if (relativeMovementTimer >= relativeMovementResetTime)
                {
                    relativeMovement = false;
                    relativeMovementTimer = 0.0f;

                    learningPathCamera.MoveToTarget(targetPosition, moveToTargetTime);
                }
            }
            relativeMovementInFrame = false;
        }

    }
}
