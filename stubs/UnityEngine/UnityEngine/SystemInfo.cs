// Stand-in for Unity's SystemInfo: the device's identifier, name and model, taken from this machine.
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
    }
}
