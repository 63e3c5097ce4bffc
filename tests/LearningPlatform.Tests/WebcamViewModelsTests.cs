/*
 * Drives the webcam view models through a hosted script graph and through direct action calls,
 * then checks which device records, its live texture, its rotation and the snapshot sizes. The
 * constructor boots a fresh engine, adds one screen, clears the label records and lists two fake
 * devices in an environment variable. Dispose clears that variable and the authorization one, then
 * resets the engine, so each test starts from the same two cameras. The first test swaps, captures
 * and stops. The second covers permission requests, resampling and debug text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Webcam;
using Webcam.MVVM;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class WebcamViewModelsTests : IDisposable
    {
        /// <summary>
        /// Node type at the head of the script chain, which fires once screen_A is activated.
        /// </summary>
        const string Activated = "Screens.ScriptingNodes.ScreenActivatedEvent";
        /// <summary>
        /// Prefix joined to the view-model node class names.
        /// </summary>
        const string Nodes = "MVVM.ScriptNodes.";

        public WebcamViewModelsTests()
        {
            Boot.Fresh();
            CalmScene.AddScreen("screen_A");
            LabelRecordAction.Records.Clear();
            // Each entry is a name, a facing and a rotation in degrees, separated by semicolons.
            // The checks below expect 270 for the front camera and 90 for the rear one.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", "Front Camera,front,270;Back Camera,rear,90");
        }

        public void Dispose()
        {
            // The second test sets the authorization variable, so both variables are cleared
            // before the next test in the shared engine collection.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", null);
            Environment.SetEnvironmentVariable("UNITY_USER_AUTHORIZATION", null);
            Engine.Reset();
        }

        /// <summary>
        /// Flat name/value pairs, e.g. "action", "...", "args-0", 100, passed through to
        /// ScriptDefinition.Ports.
        /// </summary>
        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        static (int, int) Size(Texture texture) { return (texture.width, texture.height); }

        [Fact]
        public void WebcamViewModelSwapsRecordsCapturesAndGivesTheOrientation()
        {
            // After activation the steps run create, start, swap, cropped and record in order. The
            // Data links feed the created view model into each action's viewModel port and into
            // the record's value port, so the test can fetch it under the label "viewModel".
            CalmScene.Host(new ScriptDefinition()
                .Then("activated", Activated)
                .Then("create", Nodes + "ViewModelCreateNode", Ports("viewModelType", typeof(WebcamViewModel).FullName))
                .Then("start", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void StartRecording()"))
                .Then("swap", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void SwapSelectedCamera()"))
                .Then("cropped", Nodes + "ViewModelExecuteActionNode", Ports("action", "Void CaptureCropped(Int32, Int32)", "args-0", 100, "args-1", 50))
                .Then("record", LabelRecords.Record, Ports("label", "viewModel"))
                .Data("create", "start", "viewModel", "viewModel").Data("create", "swap", "viewModel", "viewModel")
                .Data("create", "cropped", "viewModel", "viewModel").Data("create", "record", "value", "viewModel")
                .ToString());

            CalmScene.Activate("screen_A");

            // The front camera, selected first, recorded until the swap; the rear one records on.
            var viewModel = (WebcamViewModel)LabelRecordAction.Value("viewModel");
            WebcamDeviceManager manager = WebcamDeviceManager.GetOrCreateInstance();
            // The first device of each facing list: the front one named "Front Camera" and the
            // rear one "Back Camera".
            Webcam.Webcam front = manager.FrontFacingDevices[0], rear = manager.RearFacingDevices[0];
            Assert.False(front.IsRecording);
            Assert.True(rear.IsRecording);
            Assert.Same(rear.Texture, viewModel.LiveTexture);
            // The cropped capture ran after the swap, with its two arguments giving the 100 by 50
            // size.
            Assert.Equal((100, 50), Size(viewModel.Snapshot));
            Assert.Equal((true, false, true), (viewModel.CanSwap, viewModel.FrontFacing, viewModel.RearFacing));
            // 90 is the rear device's rotation from the environment variable.
            Assert.Equal((90f, false, false), (viewModel.LiveTextureRotation, viewModel.LiveTextureMirrored, viewModel.PlatformInverted));

            viewModel.ActionRouter.InvokeAction("CaptureAspectRatio", 1f);
            // The full frame is 640 by 480 (see the later Capture), so an aspect ratio of 1 keeps
            // the shorter side: 480 by 480.
            Assert.Equal((480, 480), Size(viewModel.Snapshot));

            viewModel.ActionRouter.InvokeAction("SwapSelectedCamera");
            Assert.True(front.IsRecording);
            Assert.Same(front.Texture, viewModel.LiveTexture);
            // Swapping back selects the front camera, whose rotation is 270.
            Assert.Equal((true, 270f), (viewModel.FrontFacing, viewModel.LiveTextureRotation));
            viewModel.ActionRouter.InvokeAction("Capture");
            Assert.Equal((640, 480), Size(viewModel.Snapshot));

            viewModel.ActionRouter.InvokeAction("StopRecording");
            Assert.False(front.IsRecording);
            Assert.Null(viewModel.LiveTexture);
            // With nothing recording, the live texture is gone and the rotation falls back to 0.
            Assert.Equal(0f, viewModel.LiveTextureRotation);
        }

        [Fact]
        public void PermissionsResamplingAndDebugInfoViewModelsFollowTheDevice()
        {
            // Asked, the user first denies, then allows.
            var permissions = new WebcamPermissionsViewModel();
            Assert.False(permissions.HasPermission);
            // A null answer leaves the request denied and "WebCam" grants it, so HasPermission
            // should follow each answer in turn.
            var answers = new[] { (string)null, "WebCam" };
            foreach (string answer in answers)
            {
                Environment.SetEnvironmentVariable("UNITY_USER_AUTHORIZATION", answer);
                permissions.ActionRouter.InvokeAction("RequestPermission");
                // One frame passes between the request and the update that reads its answer.
                Engine.Frame();
                permissions.ActionRouter.InvokeAction("UpdatePermissionsRequest");
                Assert.Equal(answer != null, permissions.HasPermission);
            }

            var resampling = new WebcamResamplingViewModel();
            resampling.SetThreadCount(2);
            var source = new Texture2D(2, 2);
            // Green at the top left of the 2 by 2 source and red at the bottom right.
            source.SetPixel(0, 1, Color.green);
            source.SetPixel(1, 0, Color.red);
            resampling.SetSourceTexture(source);
            resampling.SetResampleResolution(4, 3);
            resampling.SetFlipVertically(true);
            resampling.ActionRouter.InvokeAction("Resample");
            var resampled = (Texture2D)resampling.ResampledTexture;
            Assert.Equal((4, 3), Size(resampled));
            // Scaled to 4 by 3 and flipped, the green corner lands at (0, 0) and the red one at
            // (3, 2).
            Assert.Equal((Color.green, Color.red), (resampled.GetPixel(0, 0), resampled.GetPixel(3, 2))); // upside down
            resampling.SetSourceTexture(new Texture2D(8, 8));
            // A new source drops the old result until Resample runs again.
            Assert.Null(resampling.ResampledTexture);
            // Thread count goes back to 0 after the resampling checks.
            resampling.SetThreadCount(0);

            var debugInfo = new WebcamDebugInfoViewModel();
            debugInfo.ActionRouter.InvokeAction("RefreshDebugInfo");
            // The front device is selected but not recording yet, so both resolutions are "0" and
            // the rotation is the "0.0f" form.
            Assert.Equal(("Front Camera (front)", "0", "0", "0.0f (degrees)"), (debugInfo.SelectedCamera, debugInfo.ResolutionX, debugInfo.ResolutionY, debugInfo.Rotation));
            // Starting the selected front device makes the next refresh report 640 by 480 and its
            // 270-degree rotation.
            WebcamDeviceManager.GetOrCreateInstance().DeviceSelection.SelectedDevice.StartRecording();
            debugInfo.ActionRouter.InvokeAction("RefreshDebugInfo");
            Assert.Equal(("640", "480", "270  (degrees)", ""), (debugInfo.ResolutionX, debugInfo.ResolutionY, debugInfo.Rotation, debugInfo.VerticallyMirrored));
        }
    }
}
