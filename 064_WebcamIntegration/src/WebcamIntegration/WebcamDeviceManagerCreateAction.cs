/*
 * Gets the shared webcam device manager through GetOrCreateInstance and writes it to the
 * deviceManager output port for other nodes in the graph to use.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Device Manager Create", "Retrieve instance of webcam device manager. The device manager is required for almost all webcam operations.")]
    class WebcamDeviceManagerCreateAction : ScriptAction
    {
        [ScriptPort("deviceManager", "The created device manager instance.")]
        OutputPort<WebcamDeviceManager> deviceManagerPort = new OutputPort<WebcamDeviceManager>();

        protected override void OnExecuted()
        {
            WebcamDeviceManager deviceManager = WebcamDeviceManager.GetOrCreateInstance();

            // The port is assigned before SetAsDone, so the value is in place by the time the node
            // reports completion.
            deviceManagerPort.Value = deviceManager;

            SetAsDone();
        }
    }
}
