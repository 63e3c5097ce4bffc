using System;

namespace LearningPath
{
    /// <summary>
    /// Learning path version
    /// </summary>
    public static class LearningPathVersion
    {
        /// <summary>
        /// Learning path version string
        /// </summary>
        public const string VersionString = "5.0.2";


        /// <summary>
        /// Dll version string
        /// </summary>
        public const string DLLVersionString = "5.0.0";

        /// <summary>
        /// Version of learning path
        /// </summary>
        public static readonly Version Version = new Version(VersionString);
    }
}
