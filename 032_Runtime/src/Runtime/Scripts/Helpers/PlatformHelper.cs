/*
 * Translates the running Unity platform into the content AssetPlatform, converts that to the
 * backend's enum and derives a lowercase platform name. The parameterless GetBackendAssetPlatform
 * chains the first two steps.
 */
using LibraryContent.Database;
using UnityEngine;

namespace LibraryContent.Helpers
{
	internal static class PlatformHelper
	{
		#region Public Methods

		public static AssetPlatform GetAssetPlatform()
		{
			RuntimePlatform platform = Application.platform;
			switch (platform)
			{
				case RuntimePlatform.Android: 
					return AssetPlatform.Android;
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.LinuxPlayer:
				case RuntimePlatform.LinuxEditor:
					return AssetPlatform.Standalone;
				case RuntimePlatform.IPhonePlayer:
					return AssetPlatform.iOS;
				// Any other platform logs an error but still returns Shared rather than throwing.
				default:
					Debug.LogErrorFormat("The current platform [{0}] is not supported for the content!", platform);
					return AssetPlatform.Shared;
			}
		}

		public static BackendAPI.AssetPlatform GetBackendAssetPlatform()
		{
			return GetBackendAssetPlatform(GetAssetPlatform());
		}

		public static BackendAPI.AssetPlatform GetBackendAssetPlatform(AssetPlatform assetPlatform)
		{
			switch (assetPlatform)
			{
				case AssetPlatform.Android:
					return BackendAPI.AssetPlatform.Android;
				case AssetPlatform.iOS:
					return BackendAPI.AssetPlatform.iOS;
				case AssetPlatform.Standalone:
					return BackendAPI.AssetPlatform.Standalone;
				case AssetPlatform.Shared:
					return BackendAPI.AssetPlatform.Shared;
				// Unlike the Unity mapping above, an unknown value here throws.
				default:
					throw new System.NotSupportedException(string.Format("The asset platform is not supported in the backend: {0}", assetPlatform));
			}
		}

		public static string GetPlatformName(AssetPlatform assetPlatform)
		{
			// Uses the enum member name, so Standalone gives "standalone" and iOS gives "ios";
			// renaming a member changes this string.
			return assetPlatform.ToString().ToLowerInvariant();
		}

		#endregion // Public Methods
	}
}
