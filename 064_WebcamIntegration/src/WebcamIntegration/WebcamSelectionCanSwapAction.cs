/*
 * Branches on whether the current device selection can switch between front and rear cameras. The
 * false output is taken both when a swap is not possible and when no device manager is available.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Selection/Webcam Can Swap", "Check if swapping between front and rear camera is possible.")]
    class WebcamSelectionCanSwapAction : BranchScriptAction
    {
        protected override void OnExecuted()
        {
            WebcamDeviceManager deviceManager = WebcamDeviceManager.GetOrCreateInstance();
            // A missing manager logs an error and routes to the false branch, so the graph still
            // continues along one of the two outputs.
            if (deviceManager == null)
            {
                LogError("deviceManager is null, please create a device manager instance before trying to use this action.");
                ExecuteOnFalse();
                return;
            }

            bool result = deviceManager.DeviceSelection.CanSwapFrontRear;
            if (result)
            {
                ExecuteOnTrue();
            }
            else
            {
                ExecuteOnFalse();
            }
        }
    }
}
