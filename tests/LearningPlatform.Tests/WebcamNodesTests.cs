/*
 * Runs webcam script nodes in hosted scripts and exercises the snapshot, resampling and rotation
 * helpers directly. Fake devices and the webcam authorization come from environment variables that
 * tests set and Dispose clears, with an engine reset, after every test. Output reads a node's last
 * output value by reflection from the running script stage, since nodes keep their ports in
 * non-public fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
using Webcam;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class WebcamNodesTests : IDisposable
    {
        const string Activated = "Screens.ScriptingNodes.ScreenActivatedEvent";
        const string W = "Webcam.ScriptingNodes.";

        public WebcamNodesTests()
        {
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
        }

        /// <summary>
        /// xUnit disposes each test's instance, so devices, authorization and engine state don't
        /// carry into the next test.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", null);
            Environment.SetEnvironmentVariable("UNITY_USER_AUTHORIZATION", null);
            Engine.Reset();
        }

        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        /// <summary>The value a node of the script last wrote to an output port.</summary>
        static T Output<T>(ScriptComponent host, string node, string port)
        {
            // The type is looked up by name in the ScriptComponent assembly; the true argument
            // makes a missing type throw.
            Type type = typeof(ScriptComponent).Assembly.GetType(W + node, true);
            // Calls the generic FindNodeOfType on the running stage; with two rotation-angle nodes
            // in the first test, the checks rely on which one it returns.
            object instance = typeof(ScriptStage).GetMethod("FindNodeOfType").MakeGenericMethod(type).Invoke(host.Script.CurrentStage, null);
            // The port is a private field named after it; its Value property holds the last value
            // written.
            object output = type.GetField(port, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(instance);
            return (T)output.GetType().GetProperty("Value").GetValue(output);
        }

        static Text Probe(string name)
        {
            return new GameObject(name).AddComponent<Text>();
        }

        [Fact]
        public void WebcamNodesAskPermissionSelectRecordOrientCaptureAndResample()
        {
            // Each device entry is name, facing and rotation in degrees, separated by semicolons;
            // the front camera is listed first.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", "Front Camera,front,270;Back Camera,rear,90");
            // Lets the permission request be granted; before it, the check still reports no
            // permission and continues on false.
            Environment.SetEnvironmentVariable("UNITY_USER_AUTHORIZATION", "WebCam");
            Transform rearView = new GameObject("Rear View").transform, frontView = new GameObject("Front View").transform;
            Text ended = Probe("Ended");
            // The script records and captures with the rear camera, then swaps to the front one;
            // the front nodes are added with Node and Flow, and Tails lets the closing text follow
            // orientFront.
            ScriptComponent host = CalmScene.Host(new ScriptDefinition()
                .Then("activated", Activated)
                .Then("check", W + "WebcamPermissionsCheckPermissionAction", null, "false")
                .Then("request", W + "WebcamPermissionsRequestPermissionAction", null, "true")
                .Then("manager", W + "WebcamDeviceManagerCreateAction")
                .Then("rear", W + "WebcamSelectionSelectRearAction")
                .Then("start", W + "WebcamDeviceStartRecordingAction")
                .Then("texture", W + "WebcamDeviceTextureAction")
                .Then("angle", W + "WebcamDeviceGetRotationAngle")
                .Then("orient", W + "WebcamOrientImage", Ports("transform", "Rear View")).Data("angle", "orient", "angleDegreesPort", "angleDegreesPort")
                .Then("capture", W + "WebcamSnapshotCaptureAction")
                .Then("cropped", W + "WebcamSnapshotCaptureCroppedAction", Ports("imageWidthPort", 100, "imageHeightPort", 50))
                .Then("aspect", W + "WebcamSnapshotCaptureAspectRatioAction", Ports("aspectRatioPort", 1))
                .Then("resample", W + "WebcamResampleAction", Ports("imageWidthPort", 64, "imageHeightPort", 48, "backgroundThreadsPort", 2))
                .Data("capture", "resample", "sourceImagePort", "capturedTexturePort")
                .Then("canSwap", W + "WebcamSelectionCanSwapAction", null, "true")
                .Then("swap", W + "WebcamSelectionSwapAction")
                .Then("startFront", W + "WebcamDeviceStartRecordingAction")
                .Node("frontAngle", W + "WebcamDeviceGetRotationAngle").Flow("startFront", "frontAngle")
                .Node("orientFront", W + "WebcamOrientImage", Ports("transform", "Front View")).Flow("frontAngle", "orientFront")
                .Data("frontAngle", "orientFront", "angleDegreesPort", "angleDegreesPort")
                .Tails("orientFront")
                .Then("ended", "TextSetText", Ports("text", "Ended", "text_2", "ended"))
                .ToString());

            CalmScene.Activate("screen_A", 5);

            Assert.Equal("ended", ended.text);
            Assert.True(Application.HasUserAuthorization(UserAuthorization.WebCam));
            var manager = WebcamDeviceManager.GetOrCreateInstance();
            // After the swap the selected device is the front camera; the rear one comes from the
            // manager's rear-facing list.
            Webcam.Webcam front = manager.DeviceSelection.SelectedDevice, rear = manager.RearFacingDevices[0];
            Assert.Equal("Front Camera", front.Name);
            Assert.True(front.IsRecording);
            Assert.False(rear.IsRecording);
            // The texture node ran before the swap, so it still holds the rear camera's texture.
            Assert.Equal("Back Camera", Output<WebCamTexture>(host, "WebcamDeviceTextureAction", "texturePort").deviceName);

            // The rear camera's pictures are turned 90 degrees clockwise, the front one's 270: each view turns back.
            Assert.Equal(90, Output<int>(host, "WebcamDeviceGetRotationAngle", "angleDegreesPort"));
            // Each view turns by the inverse angle: 90 becomes 270 for the rear view and 270
            // becomes 90 for the front one.
            Assert.Equal(270f, rearView.localRotation.eulerAngles.z, 3);
            Assert.Equal(90f, frontView.localRotation.eulerAngles.z, 3);
            Assert.Equal(Vector3.one, rearView.localScale);

            Texture2D capture = Output<Texture2D>(host, "WebcamSnapshotCaptureAction", "capturedTexturePort");
            Texture2D cropped = Output<Texture2D>(host, "WebcamSnapshotCaptureCroppedAction", "capturedTexturePort");
            Texture2D square = Output<Texture2D>(host, "WebcamSnapshotCaptureAspectRatioAction", "capturedTexturePort");
            Texture2D resampled = Output<Texture2D>(host, "WebcamResampleAction", "outputImagePort");
            // Aspect ratio 1 gives the largest centred square of 640 by 480; the resampled image
            // comes from the full capture through the data link.
            Assert.Equal((640, 480), (capture.width, capture.height));
            Assert.Equal((100, 50), (cropped.width, cropped.height));
            Assert.Equal((480, 480), (square.width, square.height));
            Assert.Equal((64, 48), (resampled.width, resampled.height));
            Assert.Equal(Color.black, resampled.GetPixel(10, 10));

            // Stop Recording stops the selected camera; the manager stops every camera when it goes.
            CalmScene.AddScreen("screen_B");
            CalmScene.Host(new ScriptDefinition().Then("activated", Activated).Then("stop", W + "WebcamDeviceStopRecordingAction").ToString());
            CalmScene.Activate("screen_B");
            Assert.False(front.IsRecording);
            Assert.Null(front.Texture);
        }

        [Fact]
        public void WebcamNodesWithoutPermissionOrCamerasTakeTheirFailurePaths()
        {
            // No devices or authorization are set, since Dispose cleared them after the previous
            // test.
            Text denied = Probe("Denied"), noSwap = Probe("NoSwap");
            ScriptComponent host = CalmScene.Host(new ScriptDefinition()
                .Then("activated", Activated)
                .Then("request", W + "WebcamPermissionsRequestPermissionAction", null, "false")
                .Then("denied", "TextSetText", Ports("text", "Denied", "text_2", "denied"))
                .Then("front", W + "WebcamSelectionSelectFrontAction")
                .Then("start", W + "WebcamDeviceStartRecordingAction")
                .Then("capture", W + "WebcamSnapshotCaptureAction")
                .Then("canSwap", W + "WebcamSelectionCanSwapAction", null, "false")
                .Then("noSwap", "TextSetText", Ports("text", "NoSwap", "text_2", "no swap"))
                .ToString());

            string[] logs = LogCapture.Errors(() => CalmScene.Activate("screen_A", 5));

            Assert.Equal("denied", denied.text);
            Assert.Equal("no swap", noSwap.text);
            Assert.False(Application.HasUserAuthorization(UserAuthorization.WebCam));
            // Select front found no device, so nothing is selected and start recording logs an
            // error instead of starting.
            Assert.Null(WebcamDeviceManager.GetOrCreateInstance().DeviceSelection.SelectedDevice);
            Assert.Contains(logs, l => l.Contains("no device has been selected"));
            // The capture node ran without a camera and left its output empty, yet the flow still
            // reached the swap check.
            Assert.Null(Output<Texture2D>(host, "WebcamSnapshotCaptureAction", "capturedTexturePort"));
        }

        [Fact]
        public void SnapshotsCropAroundTheCentreToTheSizeOrTheAspectRatio()
        {
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", "Camera,rear");
            var texture = new WebCamTexture("Camera", 640, 480);
            var snapshot = new WebcamSnapshot();
            // Crops are centred; sizes past the frame clamp to it, 800 to 640, and sizes below 1
            // clamp to 1. An aspect ratio keeps the full width or height: 2 gives 640 by 320, 0.5
            // gives 480 × 0.5 = 240 by 480, and 0 keeps the whole frame.
            var cases = new (Action capture, int width, int height)[]
            {
                (() => snapshot.Capture(texture), 640, 480),
                (() => snapshot.CaptureCropped(texture, 101, 51), 101, 51),
                (() => snapshot.CaptureCropped(texture, 800, 100), 640, 100),
                (() => snapshot.CaptureCropped(texture, 0, -5), 1, 1),
                (() => snapshot.CaptureAspectRatio(texture, 2f), 640, 320),
                (() => snapshot.CaptureAspectRatio(texture, 0.5f), 240, 480),
                (() => snapshot.CaptureAspectRatio(texture, 4f / 3f), 640, 480),
                (() => snapshot.CaptureAspectRatio(texture, 16f / 9f), 640, 360),
                (() => snapshot.CaptureAspectRatio(texture, 0f), 640, 480),
            };
            foreach (var c in cases)
            {
                c.capture();
                Assert.Equal((c.width, c.height), (snapshot.Image.width, snapshot.Image.height));
            }

            // A null texture clears the image rather than keeping the last capture.
            snapshot.CaptureAspectRatio(null, 1f);
            Assert.Null(snapshot.Image);
        }

        [Fact]
        public void BilinearResamplingInterpolatesClampsAndFlipsAlikeOnWorkerThreads()
        {
            var source = new Texture2D(2, 2);
            // Four distinct corners, a at the origin, b right, c above, d diagonal, so each output
            // mix shows which sources were sampled.
            Color a = new Color(0f, 0f, 0f, 1f), b = new Color(1f, 0f, 0f, 1f), c = new Color(0f, 1f, 0f, 1f), d = new Color(0f, 0f, 1f, 1f);
            source.SetPixel(0, 0, a);
            source.SetPixel(1, 0, b);
            source.SetPixel(0, 1, c);
            source.SetPixel(1, 1, d);

            var resample = new WebcamTextureResample();
            // Pixels map by their centres: u = (x + 0.5) × 2/4 − 0.5, clamped to 0..1, so x 0..3
            // map to 0, 0.25, 0.75 and 1.
            Texture2D up = resample.ResampleBilinear(source, 4, 4, false);
            Assert.Equal(a, up.GetPixel(0, 0));
            Assert.Equal(d, up.GetPixel(3, 3));
            AssertColor(Color.Lerp(a, b, 0.25f), up.GetPixel(1, 0));
            AssertColor(Color.Lerp(Color.Lerp(a, b, 0.75f), Color.Lerp(c, d, 0.75f), 0.25f), up.GetPixel(2, 1));

            Texture2D down = resample.ResampleBilinear(source, 1, 1, false);
            // The single pixel's centre maps to 0.5, 0.5, averaging all four: b, c and d each add
            // a quarter of one channel.
            AssertColor(new Color(0.25f, 0.25f, 0.25f, 1f), down.GetPixel(0, 0));

            Texture2D flipped = resample.ResampleBilinear(source, 4, 4, true);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    Assert.Equal(up.GetPixel(x, y), flipped.GetPixel(x, 3 - y));

            // Three threads split 7 rows unevenly and must match a single-threaded resampler
            // exactly; finally stops the threads even if the check fails.
            resample.CreateResamplingThreads(3);
            try
            {
                Texture2D threaded = resample.ResampleBilinear(source, 4, 7, true);
                Texture2D single = new WebcamTextureResample().ResampleBilinear(source, 4, 7, true);
                Assert.Equal(single.GetPixels(), threaded.GetPixels());
            }
            finally
            {
                resample.DestroyResamplingThreads();
            }

            Assert.Null(resample.ResampleBilinear(source, 0, 4, false));
            Assert.Null(resample.ResampleBilinear(null, 4, 4, false));
        }

        /// <summary>
        /// Compares only red, green and blue, within 1e-5, so float rounding in the interpolation
        /// doesn't fail the check.
        /// </summary>
        static void AssertColor(Color expected, Color actual)
        {
            Assert.True(Mathf.Abs(expected.r - actual.r) < 1e-5f && Mathf.Abs(expected.g - actual.g) < 1e-5f && Mathf.Abs(expected.b - actual.b) < 1e-5f, expected + " != " + actual);
        }

        [Fact]
        public void RotationAnglesWrapInvertAndFlipTheView()
        {
            // Wrapping maps any angle into 0 to 360: -90 gives 270, 630 gives 270 and -270 gives
            // 90.
            Assert.Equal(new[] { 0f, 90f, 270f, 0f, 270f, 90f }, new[] { 0, 90, -90, 360, 630, -270 }.Select(a => Webcam.Webcam.WrapRotationAngle(a)));
            // A quarter turn inverts to the other side, while 180 and -180 give 0 because the
            // scale inversion handles half turns.
            Assert.Equal(new[] { 0, 270, 90, 0, 0, 90 }, new[] { 0, 90, 270, 180, -180, -90 }.Select(a => Webcam.Webcam.InvertRotationAngle(a)));
            Assert.Equal(new[] { true, true, false, false }, new[] { 180, -180, 90, 0 }.Select(a => Webcam.Webcam.ShouldInvertScale(a)));
            // In these four cases the flip holds when exactly one of a 180-degree angle and the
            // second argument holds.
            Assert.True(Webcam.Webcam.DetermineFlipY(180f, false));
            Assert.True(Webcam.Webcam.DetermineFlipY(0f, true));
            Assert.False(Webcam.Webcam.DetermineFlipY(180f, true));
            Assert.False(Webcam.Webcam.DetermineFlipY(90f, false));

            // A picture taken upside down is shown upright by the orient node inverting the view's scale.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_DEVICES", "Camera,rear,180");
            Transform view = new GameObject("View").transform;
            CalmScene.Host(new ScriptDefinition()
                .Then("activated", Activated)
                .Then("start", W + "WebcamDeviceStartRecordingAction")
                .Then("angle", W + "WebcamDeviceGetRotationAngle")
                .Then("orient", W + "WebcamOrientImage", Ports("transform", "View")).Data("angle", "orient", "angleDegreesPort", "angleDegreesPort")
                .ToString());
            CalmScene.Activate("screen_A");
            // Negating x and y equals a half turn, so the rotation stays at 0.
            Assert.Equal(new Vector3(-1f, -1f, 1f), view.localScale);
            Assert.Equal(0f, view.localRotation.eulerAngles.z, 3);
        }
    }
}
