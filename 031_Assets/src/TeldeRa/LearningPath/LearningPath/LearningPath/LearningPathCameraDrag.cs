using UnityEngine;

namespace LearningPath
{

    /// <summary>
    /// Class implementing camera dragging for LearningPath.
    /// </summary>
    [AddComponentMenu("Learning Path/Camera Drag")]
    public class LearningPathCameraDrag : MonoBehaviour
    {
        [SerializeField]
        private float mouseDragTreshold = 4.0f;

        [SerializeField]
        private Camera worldViewCamera;
        [SerializeField]
        private LearningPathCameraController cameraController;

        private Vector3 lastMousePosition = Vector3.zero;

        private bool mouseButtonWasDown;
        private bool isDraggingMouse;

        /// <summary>
        /// -1 means no finger is being tracked.
        /// </summary>
        private int trackedTouchDrag = -1;
        private Vector3 lastTouchPosition = Vector3.zero;

        /// <summary>
        /// Update this instance.
        /// </summary>
        private void Update()
        {
            int numTouches = Input.touchCount;
            // Track the first touch on the screen
            if (numTouches > 0)
            {
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began)
                {
                    trackedTouchDrag = touch.fingerId;
                    lastTouchPosition = touch.position;
                }
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    // Let us pretend that the first touch on the screen
                    // was the same one as the previous one if we missed begin phase
                    if (trackedTouchDrag != touch.fingerId)
                    {
                        // Re-anchoring to the current position makes this frame's delta zero, so a
                        // missed Began phase or a change of finger at index 0 causes no jump.
                        trackedTouchDrag = touch.fingerId;
                        lastTouchPosition = touch.position;
                    }

                    Vector2 currentTouchPosition = touch.position;
                    HandleInputDrag(lastTouchPosition, currentTouchPosition);
                    lastTouchPosition = currentTouchPosition;
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    trackedTouchDrag = -1;
                }
            }

            // When touches are also reported as mouse input, the same contact would otherwise drag
            // the camera twice.
            bool IgnoreMouse = numTouches > 0 && Input.simulateMouseWithTouches;
            if (Input.mousePresent && !IgnoreMouse)
            {
                DoMouseInput();
            }
        }

        /// <summary>
        /// Method for mouse input. Ignored if theres any touches on screen
        ///  when touchscreens is used
        /// </summary>
        private void DoMouseInput()
        {
            bool buttonIsDown = Input.GetMouseButton(0);
            bool buttonDownThisFrame = Input.GetMouseButtonDown(0);
            Vector3 currentMousePosition = Input.mousePosition;

            // When button is pressed, update the location.
            if (buttonDownThisFrame && !mouseButtonWasDown)
            {
                lastMousePosition = currentMousePosition;

            }
            Vector3 mouseDelta = Vector3.zero;

            // Otherwise if button stays down, we move updates to camera
            if (buttonIsDown && mouseButtonWasDown)
            {
                // The delta is non-zero only when the button was held on both this frame and the
                // previous one, so the press frame moves nothing.
                mouseDelta = currentMousePosition - lastMousePosition;
            }
            // Threshold for dragging mouse around
            isDraggingMouse = (mouseDelta.magnitude > mouseDragTreshold) || (isDraggingMouse && buttonIsDown);
            // The threshold only starts a drag. Once dragging, any movement is applied while the
            // button stays down, but movement before the threshold is crossed is dropped.
            if (isDraggingMouse)
            {
                HandleInputDrag(lastMousePosition, currentMousePosition);
            }

            // Save values for later use
            mouseButtonWasDown = buttonIsDown;
            // This is stored every frame, so each delta is per frame, not measured from the press.
            lastMousePosition = currentMousePosition;
        }
        /// <summary>
        /// This method is called inside Do Mouse Input and when touches are tracked.
        /// </summary>
        private void HandleInputDrag(Vector3 previousScreenPosition, Vector3 currentScreenPosition)
        {
            // Both points go through the same camera, so their difference is the drag distance in
            // world units.
            Vector3 previousWorldPosition = worldViewCamera.ScreenToWorldPoint(previousScreenPosition);
            Vector3 currentWorldPosition = worldViewCamera.ScreenToWorldPoint(currentScreenPosition);
            Vector3 relativeMovement = currentWorldPosition - previousWorldPosition;
            // Invert movements 
            relativeMovement.x = -relativeMovement.x;
            // Negating x and z moves the camera opposite to the pointer, so the world appears to
            // follow the finger; y is passed through unchanged.
            relativeMovement.z = -relativeMovement.z;
            cameraController.MoveRelative(relativeMovement);
        }
    }
}
