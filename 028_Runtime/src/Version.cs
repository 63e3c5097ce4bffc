/*
 * Exposes the package version both as a string constant and as a System.Version parsed once from
 * it in the static constructor.
 */
using UnityEngine;

namespace InputModule.ResourceManager
{
    public static class InputResourceManagerVersion
    {
        public static readonly System.Version Version;

        public const string VersionString = "0.2.2";

        public const string DLLVersionString = "0.0.0";

        static InputResourceManagerVersion()
        {
            Version = new System.Version(VersionString);
        }
    }
}
