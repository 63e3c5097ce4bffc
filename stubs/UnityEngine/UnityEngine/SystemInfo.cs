// Stand-in for Unity's SystemInfo: the device's identifier, name, model and memory, taken from this machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // Stable for this machine and user, as Unity's identifier is for a device.
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant(); }
        }

        public static string deviceName { get { return Environment.MachineName; } }

        public static string deviceModel { get { return RuntimeInformation.OSDescription; } }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        /// <summary>This machine's memory in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        /// <summary>The graphics device's memory in megabytes: 0, as the stand-in has no graphics device.</summary>
        public static int graphicsMemorySize { get { return 0; } }

        /// <summary>Every render texture format can be made, as nothing is drawn into them.</summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }
}
