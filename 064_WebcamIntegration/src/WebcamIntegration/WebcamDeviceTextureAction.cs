/*
 * Writes the selected webcam's live WebCamTexture to the texture output port. The port is declared
 * as the base Texture type, so the WebCamTexture is upcast when it is assigned.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Device/Webcam Texture", "Reference to the live recorded texture of selected webcam.")]
    class WebcamDeviceTextureAction : ScriptAction
    {
        [ScriptPort("texture", "Reference to the live webcam texture. May be null if the device isn't playing.")]
        OutputPort<Texture> texturePort = new OutputPort<Texture>();

        protected override void OnExecuted()
        {
            WebcamDeviceManager deviceManager = WebcamDeviceManager.GetOrCreateInstance();
            if (deviceManager == null)
            {
                LogError("deviceManager is null, please create a device manager instance before trying to use this action.");
                SetAsDone();
                return;
            }

            Webcam selectedDevice = deviceManager.DeviceSelection.SelectedDevice;
            // When no device is selected, the port is not assigned on this run, so it does not
            // receive a fresh null.
            if (selectedDevice != null)
            {
                WebCamTexture texture = selectedDevice.Texture;
                texturePort.Value = texture;
            }

            SetAsDone();
        }
    }
}
