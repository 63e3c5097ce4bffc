using UnityEngine;

namespace Webcam
{
    /// <summary>
    /// A camera of the device. While recording, its live picture is in <see cref="Texture"/>.
    /// </summary>
    public class Webcam
    {
        /// <summary>
        /// The picture size asked of the camera when recording starts.
        /// </summary>
        private const int RequestedWidth = 640;
        private const int RequestedHeight = 480;

        private readonly WebCamDevice device;
        private WebCamTexture texture;

        public Webcam(WebCamDevice device)
        {
            this.device = device;
        }

        public string Name
        {
            get { return device.name; }
        }

        public bool FrontFacing
        {
            get { return device.isFrontFacing; }
        }

        public bool IsRecording
        {
            get { return texture != null && texture.isPlaying; }
        }

        /// <summary>
        /// The live picture of the camera, or null while it isn't recording.
        /// </summary>
        public WebCamTexture Texture
        {
            get { return texture; }
        }

        public void StartRecording()
        {
            if (IsRecording)
            {
                return;
            }

            texture = new WebCamTexture(device.name, RequestedWidth, RequestedHeight);
            texture.Play();
            if (!texture.isPlaying)
            {
                texture = null;
            }
        }

        public void StopRecordng()
        {
            if (texture != null)
            {
                texture.Stop();
                texture = null;
            }
        }

        /// <summary>
        /// Wraps a rotation angle in degrees into [0, 360).
        /// </summary>
        public static float WrapRotationAngle(int angle)
        {
            int wrapped = angle % 360;
            return wrapped < 0 ? wrapped + 360 : wrapped;
        }

        /// <summary>
        /// True if a picture turned by the (wrapped) angle shows upside down: a half turn turns it upside down, so does
        /// a vertical mirror, and the two together cancel out vertically.
        /// </summary>
        public static bool DetermineFlipY(float wrappedAngle, bool verticallyMirrored)
        {
            return (wrappedAngle == 180f) != verticallyMirrored;
        }

        /// <summary>
        /// The z rotation (counter-clockwise degrees) that shows upright a picture whose camera gives the clockwise
        /// angle. A half turn is left to the scale, see <see cref="ShouldInvertScale"/>.
        /// </summary>
        public static int InvertRotationAngle(int angle)
        {
            int wrapped = (int)WrapRotationAngle(angle);
            return wrapped == 180 ? 0 : (360 - wrapped) % 360;
        }

        /// <summary>
        /// True if the view of a picture whose camera gives the angle inverts its scale on both axes, the half turn
        /// that shows upright a picture taken upside down.
        /// </summary>
        public static bool ShouldInvertScale(int angle)
        {
            return (int)WrapRotationAngle(angle) == 180;
        }
    }
}
