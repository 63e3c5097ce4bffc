/*
 * Picks the application identifier for the running platform from four per-platform fields,
 * treating the editor on macOS or Windows like the matching player build.
 */
using System;

namespace LearningLibrary
{
	/// <summary>
	/// Return application identifier for a specific platform.
	/// </summary>
    public static class ApplicationIdentifier
    {
		/// <summary>
		/// These fields are public and writable, so other code can replace a platform's identifier
		/// before GetIdentifier reads it.
		/// </summary>
		public static string OSXIdentifier = "com.galdevel.learningplatform";
		public static string WindowsIdentifier = "com.galdevel.learningplatform";
		public static string IOSIdentifier = "com.galdevel.learningplatform";
		public static string AndroidIdentifier = "com.galdevel.learningplatform";

        /// <summary>
        /// Reads Unity's current platform on each call, so the result is never cached.
        /// </summary>
        public static string GetIdentifier()
        {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                return AndroidIdentifier;
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                return IOSIdentifier;
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer ||
                UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
            {
                return OSXIdentifier;
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
                UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
            {
                return WindowsIdentifier;
            }
            else
            {
                // Any other platform, such as Linux or WebGL, throws, so callers there must handle
                // NotSupportedException.
                throw new System.NotSupportedException("This platform isn't supported yet.");
            }
        }
    }
}
