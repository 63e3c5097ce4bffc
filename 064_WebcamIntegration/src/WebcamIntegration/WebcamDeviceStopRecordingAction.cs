/*
 * Stops recording on the webcam that the shared device manager currently has selected, and does
 * nothing when no device is selected.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Device/Webcam Stop Recording", "Stop recording with the selected webcam.")]
    class WebcamDeviceStopRecordingAction : ScriptAction
    {
        protected override void OnExecuted()
        {
            WebcamDeviceManager deviceManager = WebcamDeviceManager.GetOrCreateInstance();
            // On a null manager, the error is logged and SetAsDone is still called, so the node
            // completes even though nothing was stopped.
            if (deviceManager == null)
            {
                LogError("deviceManager is null, please create a device manager instance before trying to use this action.");
                SetAsDone();
                return;
            }

            Webcam selectedDevice = deviceManager.DeviceSelection.SelectedDevice;
            if (selectedDevice != null)
            {
                selectedDevice.StopRecordng();
            }

            SetAsDone();
        }
    }
}
