using System;

namespace Localization
{
    /// <summary>
    /// Version string for the localized assembly.
    /// </summary>
    public static class LocalizationVersion
    {
        /// <summary>
        /// The SemVer string for this version.
        /// </summary>
        public const string VersionString = "0.4.0";

        /// <summary>
        /// The DLL version for this version.
        /// </summary>
        public const string DLLVersionString = "0.0.0";

        /// <summary>
        /// A Version containing the SemVer string for this version.
        /// </summary>
        public static readonly Version Version = new Version(VersionString);
    }
}
