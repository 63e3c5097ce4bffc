/*
 * Reads the rotation angle of the selected webcam's live texture and writes it to the
 * rotationAngleDegrees port as an int, after passing it through Webcam.WrapRotationAngle. The
 * shared device manager supplies the selection, and the node completes in a single execution.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Webcam Get Angle Degrees", "Get the rotation angle of current selected device texture.")]
    class WebcamDeviceGetRotationAngle : ScriptAction
    {
        [ScriptPort("rotationAngleDegrees", "The rotation of current selected device texture.")]
        OutputPort<int> angleDegreesPort = new OutputPort<int>();

        protected override void OnExecuted()
        {
            // The angle stays 0 when no device is selected, the device is not recording, or it has
            // no texture, so the port receives a value on every run.
            int rotationAngle = 0;
            
            Webcam selectedDevice = WebcamDeviceManager.GetOrCreateInstance().DeviceSelection.SelectedDevice;
            if (selectedDevice != null && selectedDevice.IsRecording)
            {
                WebCamTexture texture = selectedDevice.Texture;
                if (texture != null)
                {
                    rotationAngle = (int)Webcam.WrapRotationAngle(texture.videoRotationAngle);
                }
            }
            angleDegreesPort.Value = rotationAngle;

            SetAsDone();
        }
    }
}
