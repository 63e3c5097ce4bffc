// Stand-in for Unity's WebCamTexture: a device camera giving a blank (black) picture of the requested size.
// The cameras are listed by the environment variable UNITY_WEBCAM_DEVICES, entries "name,front|rear[,rotation]"
// separated by ';' (rotation: the clockwise angle of the camera's pictures); unset, the machine has no camera.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = deviceName;
            width = requestedWidth;
            height = requestedHeight;
        }

        public static WebCamDevice[] devices
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("UNITY_WEBCAM_DEVICES") ?? "";
                return setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(entry =>
                {
                    string[] fields = entry.Split(',').Select(f => f.Trim()).ToArray();
                    bool front = fields.Length > 1 && fields[1] == "front";
                    return new WebCamDevice(fields[0], front, fields.Length > 2 ? int.Parse(fields[2]) : 0);
                }).ToArray();
            }
        }

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }

        public int videoRotationAngle
        {
            get { return isPlaying ? devices.FirstOrDefault(d => d.name == deviceName).rotationAngle : 0; }
        }

        public bool videoVerticallyMirrored { get { return false; } }

        public void Play()
        {
            if (devices.Any(d => d.name == deviceName)) isPlaying = true;
            else Debug.LogError("Couldn't find a camera named " + deviceName + ".");
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds.");
            return Enumerable.Repeat(Color.black, blockWidth * blockHeight).ToArray();
        }
    }
}
