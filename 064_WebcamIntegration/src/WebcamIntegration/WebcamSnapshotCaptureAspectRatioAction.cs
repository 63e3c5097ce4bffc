/*
 * Captures a still from the selected webcam, cropped to a width-over-height aspect ratio, and
 * outputs it as a Texture2D. A WebcamSnapshot created at init is reused across runs. Each
 * execution captures from the selected device's live texture and then reads the snapshot's Image
 * property. A missing manager or missing selection logs an error and completes without capturing,
 * leaving the output port unassigned.
 */
using CalmScript;
using UnityEngine;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Snapshot/Webcam Capture Cropped (Aspect Ratio)", "Capture snapshot with aspect ratio from the current selected webcam device.")]
    class WebcamSnapshotCaptureAspectRatioAction : ScriptAction
    {
        [ScriptPort("aspectRatio", "The aspect ratio of cropped image (width over height).")]
        InputPort<float> aspectRatioPort = new InputPort<float>();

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

            // The ratio is width divided by height. For example, 1.0 requests a square crop and
            // 16/9, about 1.78, requests a widescreen crop.
            float aspectRatio = aspectRatioPort.GetValue();

            snapshot.CaptureAspectRatio(selectedDevice.Texture, aspectRatio);

            // The image is read after the capture call returns, so the port receives whatever
            // image the snapshot holds at that point.
            Texture2D image = snapshot.Image;
            capturedTexturePort.Value = image;

            SetAsDone();
        }
    }
}
