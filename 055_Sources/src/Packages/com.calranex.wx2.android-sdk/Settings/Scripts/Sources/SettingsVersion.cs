/*
 * Holds the package version string and parses it once into a Version object when the class is
 * first used.
 */
using System;

namespace Settings
{
    public static class SettingsVersion
    {
        public const string VersionString = "0.2.1";
        public const string DLLVersionString = "0.0.0";

        public static readonly Version Version;

        static SettingsVersion()
        {
            Version = new Version(SettingsVersion.VersionString);
        }
    }
}
