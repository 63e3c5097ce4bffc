using System;

namespace LibraryContent
{
    /// <summary>
    /// Utility for determining all available versions of the content library.
    /// </summary>
    public static class LibraryContentVersion
    {
        /// <summary>
        /// The version string (same as current version).
        /// </summary>
        public const string VersionString = "1.6.2";

        /// <summary>
        /// The current content library DLL version.
        /// </summary>
        public const string DLLVersionString = "1.0.0";

        public readonly static Version Version = new Version(VersionString);
    }
}
