/*
 * Holds the library version as a constant string, a parsed Version, and a DLL version string.
 */
using System;

namespace LibraryStats
{
    public static class LibraryStatsVersion
    {
        public const string VersionString = "1.0.0";
        public static readonly Version Version = new Version(VersionString);

        public const string DllVersionString = "1.0.0";
    }
}
