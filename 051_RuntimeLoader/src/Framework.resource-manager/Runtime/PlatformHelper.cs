/*
 * Maps the running platform to a group name string, letting a registered callback supply the name
 * instead when running inside the editor.
 */
using UnityEngine;

namespace ResourceManager
{
	internal static class PlatformHelper
	{
		internal delegate string BuildTargetGroupCallback();
		/// <summary>
		/// When null, the property falls back to the platform switch, so editor runs report
		/// Standalone.
		/// </summary>
		internal static BuildTargetGroupCallback editorBuildTargetGroupCallback;

		/// <summary>
		/// Gets the name of the runtime platform.
		/// </summary>
		internal static string PlatformGroupName
		{
			get
			{
				if (Application.isEditor && editorBuildTargetGroupCallback != null)
				{
					return editorBuildTargetGroupCallback();
				}

				switch (Application.platform)
				{
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.WindowsEditor:
					case RuntimePlatform.LinuxEditor:
						return "Standalone";
					case RuntimePlatform.Android:
						return "Android";
					case RuntimePlatform.IPhonePlayer:
						return "iOS";
					case RuntimePlatform.tvOS:
						return "tvOS";
					case RuntimePlatform.WebGLPlayer:
						return "WebGL";
					// Any other platform, such as a Windows desktop player, also reports
					// Standalone.
					default:
						return "Standalone";
				}
			}
		}
	}
}
