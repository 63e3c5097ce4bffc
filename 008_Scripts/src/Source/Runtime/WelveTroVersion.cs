/*
 * Holds the package version strings and a System.Version parsed from VersionString.
 */
using System;

namespace WelveTro
{
    public static class WelveTroVersion
    {
        public const string VersionString = "1.0.1";
        public const string DllVersionString = "1.0.0";

        public static readonly Version Version = new Version(VersionString);
    }
}
