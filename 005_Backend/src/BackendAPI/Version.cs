using System;

namespace BackendAPI
{
    public static class BackendAPIVersion
    {
        public static readonly Version Version = new Version("0.45.0");
        public const string VersionString = "0.45.0";

#if PLUGIN
        public const string DllVersionString = "1.7.7.0";
#else
        public const string DllVersionString = "0.0.0";
#endif
    }
}
