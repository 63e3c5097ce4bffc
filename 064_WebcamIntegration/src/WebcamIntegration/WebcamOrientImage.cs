/*
 * Rotates and scales a display transform to suit a webcam frame with the given rotation angle. The
 * z rotation uses the inverted angle. When Webcam.ShouldInvertScale says so, x and y are both
 * mirrored, which in 2D equals a further 180° turn.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Webcam Orient Image", "Update orientation for webcam image display.")]
    class WebcamOrientImage : ScriptAction
    {
        [ScriptPort("transform", "The image view transform.")]
        InputPort<Transform> transformPort = new InputPort<Transform>();

        [ScriptPort("angleDegrees", "The image angle in degrees.")]
        InputPort<int> angleDegreesPort = new InputPort<int>();

        protected override void OnExecuted()
        {
            int frameRotationAngle = angleDegreesPort.GetValue();
            int adjustedAngle = Webcam.InvertRotationAngle(frameRotationAngle);

            Transform transform = transformPort.GetValue();
            transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, adjustedAngle));
            // Scale is reset to one first, so a mirror applied on an earlier run does not remain
            // when the new angle no longer calls for it.
            transform.localScale = Vector3.one;
            if (Webcam.ShouldInvertScale(frameRotationAngle))
            {
                transform.localScale = new Vector3(-1f, -1f, 1f);
            }

            SetAsDone();
        }
    }
}
