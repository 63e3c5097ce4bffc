/*
 * Asks the shared device selection to swap between front and rear cameras. Unlike the front and
 * rear select nodes, it makes no device count check of its own.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Selection/Webcam Swap", "Swap between front and rear camera if possible, no operation if there's no front or rear camera.")]
    class WebcamSelectionSwapAction : ScriptAction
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

            // Swap is called without consulting CanSwapFrontRear. A graph that needs that check
            // can route through the Can Swap node first.
            deviceManager.DeviceSelection.Swap();

            SetAsDone();
        }
    }
}
