/*
 * Captures a still from the selected webcam, cropped to an explicit width and height, and outputs
 * it as a Texture2D. A WebcamSnapshot created at init is reused across runs. Each execution
 * captures from the selected device's live texture and then reads the snapshot's Image property. A
 * missing manager or missing selection logs an error and completes without capturing, leaving the
 * output port unassigned.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Snapshot/Webcam Capture Cropped", "Capture cropped snapshot from the current selected webcam device.")]
    class WebcamSnapshotCaptureCroppedAction : ScriptAction
    {
        [ScriptPort("imageWidth", "The width snapshot should be cropped to.")]
        InputPort<int> imageWidthPort = new InputPort<int>();

        [ScriptPort("imageHeight", "The height snapshot should be cropped to.")]
        InputPort<int> imageHeightPort = new InputPort<int>();

        [ScriptPort("capturedTexture", "Reference to the captured texture2d.")]
        OutputPort<Texture2D> capturedTexturePort = new OutputPort<Texture2D>();

        private WebcamSnapshot snapshot;

        protected override void OnInit(bool stage)
        {
            if (!stage)
            {
                // The snapshot is created only in the init stage where stage is false, so repeated
                // executions share one WebcamSnapshot.
                snapshot = new WebcamSnapshot();
            }

            base.OnInit(stage);
        }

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
            if (selectedDevice == null)
            {
                LogError("no device has been selected, can't capture snapshot.");
                SetAsDone();
                return;
            }

            // Both sizes are read fresh on each run, so a graph can request, for example, 640 by
            // 480 on one run and 256 by 256 on the next.
            int imageWidth = imageWidthPort.GetValue();
            int imageHeight = imageHeightPort.GetValue();

            // This node passes explicit dimensions to the snapshot, where the aspect-ratio node
            // passes a single ratio.
            snapshot.CaptureCropped(selectedDevice.Texture, imageWidth, imageHeight);

            // The image is read after the capture call returns, so the port receives whatever
            // image the snapshot holds at that point.
            Texture2D image = snapshot.Image;
            capturedTexturePort.Value = image;

            SetAsDone();
        }
    }
}
