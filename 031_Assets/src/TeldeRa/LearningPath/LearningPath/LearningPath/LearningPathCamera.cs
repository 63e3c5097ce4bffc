using UnityEngine;

namespace LearningPath
{
    /// <summary>
    /// Learning path camera class.
    /// </summary>
    [AddComponentMenu("Learning Path/Camera")]
    public class LearningPathCamera : MonoBehaviour
    {
        /// <summary>
        /// Start and end of the running interpolation; MoveToTarget sets both and Start seeds them
        /// with the camera's own position and size.
        /// </summary>
        private Vector3 changePositionFrom = Vector3.zero;
        private Vector3 changePositionTo = Vector3.zero;

        private float changeSizeFrom = 0.0f;
        private float changeSizeTo = 0.0f;

        private float elapsedTime = 0.0f;
        /// <summary>
        /// Zero means no interpolation is running; LateUpdate only moves the camera while this is
        /// above zero.
        /// </summary>
        private float movementTime = 0.0f;

        [SerializeField]
        [Tooltip("Movement changes is multiplied by this mask.")]
        private Vector3 movementMask = Vector3.one;
        [SerializeField]
        [Tooltip("Curve is used when interpolating movement (0-1).")]
        private AnimationCurve movementCurve = new AnimationCurve();

        [SerializeField]
        [Tooltip("Curve is used when interpolating size (speed) (0-1).")]
        private AnimationCurve sizeInterpolationCurve = new AnimationCurve();
        [SerializeField]
        [Tooltip("Curve is used when interpolating size (magnitude) (0-1).")]
        private AnimationCurve sizeMagnitudeCurve = new AnimationCurve();

        [SerializeField]
        private Camera cameraInstance;

        /// <summary>
        /// Current camera movement bounds.
        /// </summary>
        [SerializeField]
        private Bounds cameraMovementBounds;

        /// <summary>
        /// Gets the position of the camera.
        /// </summary>
        public Vector3 Position
        {
            get { return cameraInstance.transform.position; }
        }

        /// <summary>
        /// The camera movement bounds.
        /// </summary>
        public Bounds MovementBounds
        {
            get { return cameraMovementBounds; }
            set { cameraMovementBounds = value; }
        }

        /// <summary>
        /// Move the camera to specified target. Also track the lcoation for relative movement
        ///  (dragging the camera with finger). Movement is interpolated based on setup curves.
        ///  If time is zero, camera is teleported to location and does not conform to those curves.
        /// </summary>
        /// <param name="position">Target position in world.</param>
        /// <param name="size">Target orthographic size of camera.</param>
        /// <param name="time">Time it will take interpolating to position. If this is 0 camera is teleported to position immediately.</param>
        public void MoveToTarget(Vector3 position, float size, float time)
        {
            Vector3 currentPosition = cameraInstance.transform.position;

            // Apply movement mask.
            position = MaskMovement(currentPosition, position, movementMask);

            changePositionFrom = currentPosition;
            changePositionTo = position;

            // The allowed range for the camera centre is computed from the current orthographic
            // size, not the requested one.
            Bounds bounds = CameraPositionBoundsFromBounds(cameraInstance, cameraMovementBounds);

            // Only x and z are clamped; y keeps the masked value.
            changePositionTo.x = Mathf.Clamp(changePositionTo.x, bounds.min.x, bounds.max.x);
            changePositionTo.z = Mathf.Clamp(changePositionTo.z, bounds.min.z, bounds.max.z);


            changeSizeFrom = cameraInstance.orthographicSize;
            changeSizeTo = size;

            // Negative times also teleport. Zeroing movementTime also stops an interpolation
            // already in progress.
            if (time <= 0.0f)
            {
                movementTime = 0.0f;
                SetCameraPosition(changePositionTo);
                SetCameraSize(changeSizeTo);
                return;
            }

            // A call during a running move restarts from the camera's current position and size,
            // because both were captured above.
            movementTime = time;
            elapsedTime = 0.0f;
        }

        /// <summary>
        /// Move the camera to specified target. Also track the lcoation for relative movement
        ///  (dragging the camera with finger). Movement is interpolated based on setup curves.
        ///  If time is zero, camera is teleported to location and does not conform to those curves.
        ///  The size of the target is unchanged.
        /// </summary>
        /// <param name="position">Target position in world.</param>
        /// <param name="time">Time it will take interpolating to position. If this is 0 camera is teleported to position immediately.</param>
        public void MoveToTarget(Vector3 position, float time)
        {
            MoveToTarget(position, cameraInstance.orthographicSize, time);
        }

        private void Start()
        {
            // If camera instance is not set, try getting it from the current gameobject.
            if (cameraInstance == null)
            {
                cameraInstance = GetComponent<Camera>();

                if (cameraInstance == null)
                {
                    Debug.LogErrorFormat(gameObject, "Camera Instance is null and no camera was present on gameObject.");
                    // Disabling the component stops LateUpdate from running.
                    enabled = false;
                }
            }

            // Ensure that target positions don't contain wrong data.
            changeSizeFrom = cameraInstance.orthographicSize;
            changeSizeTo = cameraInstance.orthographicSize;

            changePositionFrom = cameraInstance.transform.position;
            changePositionTo = cameraInstance.transform.position;
        }

        /// <summary>
        /// Calls the interpolation method every frame until finished.
        /// </summary>
        private void LateUpdate()
        {
            // Check to see if we need to interpolate.
            if (movementTime > 0.0f)
            {
                // Time is added before interpolating, so the last frame reaches t = 1 rather than
                // stopping one frame short.
                elapsedTime += Time.deltaTime;

                InterpolateToTarget();

                // Check to see if we are finished interpolating.
                if (elapsedTime >= movementTime)
                {
                    elapsedTime = 0.0f;
                    movementTime = 0.0f;
                }
            }
        }

        /// <summary>
        /// Masks the movement by multiplying movement by the mask. This mask was set in the inspector window.
        /// </summary>
        private Vector3 MaskMovement(Vector3 currentPosition, Vector3 target, Vector3 mask)
        {
            // The mask scales the offset, not the position. Mask (1,0,1) from (0,10,0) toward
            // (5,3,5) gives (5,10,5), so the height is kept.
            Vector3 movement = target - currentPosition;
            movement = Vector3.Scale(movement, mask);
            return currentPosition + movement;
        }

        /// <summary>
        /// Sets the position of the camera Vector3
        /// </summary>
        private void SetCameraPosition(Vector3 position)
        {
            cameraInstance.transform.position = position;
        }

        /// <summary>
        /// Sets the size of the camera.
        /// </summary>
        private void SetCameraSize(float size)
        {
            cameraInstance.orthographicSize = size;
        }

        /// <summary>
        /// Evaluates the movement curve.
        /// </summary>
        private Vector3 EvaluatePositionCurve(float t, Vector3 start, Vector3 end)
        {
            float curvePointMovement = movementCurve.Evaluate(t);
            return Vector3.Lerp(start, end, curvePointMovement);
        }

        /// <summary>
        /// Evaluates the size curve.
        /// </summary>
        private float EvaluateSizeCurve(float t, float start, float end)
        {
            // Get cameras current operation speed.
            float curvePointSpeed = sizeInterpolationCurve.Evaluate(t);
            // Get on screen operation factor.
            float size = sizeMagnitudeCurve.Evaluate(curvePointSpeed);

            // The magnitude curve is evaluated at the speed curve's output, not at t, and scales
            // the whole lerped size. With a speed value of 0.5, start 5 and end 9, the lerp gives
            // 7, which is then multiplied by the magnitude curve at 0.5.
            return Mathf.Lerp(start, end, curvePointSpeed) * size;
        }

        /// <summary>
        /// Interpolates the camera at position according to its curve.
        /// Interpolates size according to its curve.
        /// </summary>
        private void InterpolateToTarget()
        {
            // Clamp01 keeps the final frame's overshoot from evaluating the curves beyond 1.
            float t = Mathf.Clamp01(elapsedTime / movementTime);

            // Do movement interpolation.
            Vector3 newCameraPosition = EvaluatePositionCurve(t, changePositionFrom, changePositionTo);
            SetCameraPosition(newCameraPosition);

            // Do size interpolation
            float screenSizeFactor = EvaluateSizeCurve(t, changeSizeFrom, changeSizeTo);
            SetCameraSize(screenSizeFactor);
        }

        /// <summary>
        /// Calculates bounds size which the camera can use without exceeding the endMesh
        /// </summary>
        private Bounds CameraPositionBoundsFromBounds(Camera camera, Bounds bounds)
        {
            // The aspect ratio comes from the full screen, not from the camera's viewport rect.
            float aspectRatio = (float)Screen.width / Screen.height;
            float height = camera.orthographicSize;
            float width = height * aspectRatio;

            Vector3 sizeExtent = bounds.size;

            // orthographicSize is half the view height, so subtracting twice each half-extent
            // leaves the range the centre can move in. The code treats screen height as world z.
            // For bounds of 20x20, size 5 and aspect 1.6, this gives x 20-16=4 and z 20-10=10, so
            // the centre moves ±2 in x and ±5 in z.
            sizeExtent.x -= width * 2.0f;
            sizeExtent.z -= height * 2.0f;

            // When the bounds are smaller than the view, the extent is 0 and the camera is pinned
            // to the bounds centre on that axis.
            if (sizeExtent.x < 0.0f) sizeExtent.x = 0.0f;
            if (sizeExtent.z < 0.0f) sizeExtent.z = 0.0f;

            return new Bounds(bounds.center, sizeExtent);
        }
    }
}
