/*
 * Switches the shared selection to a front-facing camera. It checks the manager's
 * FrontFacingDevices first, so with no front devices the selection is left unchanged.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Selection/Webcam Select Front", "Select front facing camera if possible, no operation if there's no front camera.")]
    class WebcamSelectionSelectFrontAction : ScriptAction
    {
        protected override void OnExecuted()
        {
            WebcamDeviceManager deviceManager = WebcamDeviceManager.GetOrCreateInstance();
            if (deviceManager == null)
            {
                LogError("deviceManager is null, please create a device manager instance before trying to use this action.");
                SetAsDone();
                return;
            }

            // A length of 0 skips SelectFrontCamera, which makes the node a no-op that still
            // completes.
            if (deviceManager.FrontFacingDevices.Length > 0)
            {
                deviceManager.DeviceSelection.SelectFrontCamera();
            }

            SetAsDone();
        }
    }
}
