/*
 * Switches the shared selection to a rear-facing camera. It checks the manager's RearFacingDevices
 * first, so with no rear devices the selection is left unchanged.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Selection/Webcam Select Rear", "Select rear facing camera if possible, no operation if there's no rear camera.")]
    class WebcamSelectionSelectRearAction : ScriptAction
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

            // A length of 0 skips SelectRearCamera, which makes the node a no-op that still
            // completes.
            if (deviceManager.RearFacingDevices.Length > 0)
            {
                deviceManager.DeviceSelection.SelectRearCamera();
            }

            SetAsDone();
        }
    }
}
