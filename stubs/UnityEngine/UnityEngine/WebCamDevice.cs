// Stand-in for Unity's WebCamDevice: a camera of the device, as WebCamTexture.devices lists them.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal WebCamDevice(string name, bool isFrontFacing, int rotationAngle)
        {
            this.name = name;
            this.isFrontFacing = isFrontFacing;
            this.rotationAngle = rotationAngle;
        }

        public string name { get; private set; }
        public bool isFrontFacing { get; private set; }

        /// <summary>Stand-in only: the clockwise angle by which the camera's pictures are turned.</summary>
        internal int rotationAngle { get; private set; }
    }
}
