/*
 * Holds the editor's cloud configuration and its cached copy of the platform manifest as static
 * state. The static constructor reads the manifest from the Library cache folder. When that file
 * exists, ReloadManifest passes the loaded manifest to ResourceCloud so both sides share it.
 * TestCloudConnection runs one coroutine at a time that fetches the remote manifest only to check
 * the connection, and it records any failure in failedToConnect. The Configuration setter only
 * stores the value, while UpdateCloudConfiguration also makes ResourceCloud rebuild its cloud
 * implementation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ResourceManager.Cloud
{
	/// <summary>
	/// Controls the configuration state of the resource cloud in the editor.
	/// </summary>
	internal static class EditorResourceCloud
	{
		internal const string ManifestFileName = "manifest.json";

		private static CloudConfiguration configuration = CloudConfiguration.Default;
		private static CloudManifest manifest = null;
		/// <summary>
		/// Set through the Manifest setter. While it is non-null it hides the loaded manifest from
		/// readers of Manifest, but ReloadManifest still sends the loaded one to ResourceCloud.
		/// </summary>
		private static CloudManifest overrideManifest = null;
		/// <summary>
		/// Handle from ResourceUpdater.RunCoroutine while a connection test runs. It is reset to
		/// null on every exit path so the next call can start a new test.
		/// </summary>
		private static object testConnectionRoutine = null;
		private static bool failedToConnect = false;

		public static CloudConfiguration Configuration
		{
			get
			{
				return configuration;
			}
			set
			{
				configuration = value;
			}
		}
		public static CloudManifest Manifest
		{
			get
			{
				return overrideManifest ?? manifest;
			}
			set
			{
				overrideManifest = value;
			}
		}
		internal static bool FailedToConnect
		{
			get
			{
				return failedToConnect;
			}
		}
		internal static bool Enabled
		{
			get
			{
				return configuration.cloudType != CloudType.None;
			}
		}

		static EditorResourceCloud()
		{
			ReloadManifest();
		}

		private static IEnumerator TestConnectionRoutine()
		{
			failedToConnect = false;

			var cloudImplementation = ResourceCloud.CloudImplementation;

			if(cloudImplementation == null)
			{
				failedToConnect = true;

				testConnectionRoutine = null;

				yield break;
			}

			var platformName = PlatformHelper.PlatformGroupName;
			var webRequest = cloudImplementation.DownloadManifest(platformName);

			yield return webRequest;

			if(webRequest.HasError)
			{
				string error = webRequest.Error;

				// Don't report a connection error if the file wasn't found,
				// since that's the expected reply from some clouds.
				if(webRequest.ResponseCode == 550 && error.Contains("not found"))
				{
					testConnectionRoutine = null;

					webRequest.Dispose();

					yield break;
				}

				failedToConnect = true;

				UnityEngine.Debug.LogErrorFormat("Failed to download the cloud manifest from: {0}\nError: {1}", webRequest.OriginalURL, error);

				webRequest.Dispose();

				testConnectionRoutine = null;

				yield break;
			}

			long responseCode = webRequest.ResponseCode;

			webRequest.Dispose();

			// Any status outside 200–299, such as 404 or 500, counts as a failed connection.
			if(responseCode < 200 || responseCode >= 300)
			{
				failedToConnect = true;

				UnityEngine.Debug.LogErrorFormat("Failed to download the cloud manifest from: {0}\nResponse code: {1}", webRequest.OriginalURL, responseCode);

				testConnectionRoutine = null;

				yield break;
			}

			// On success the downloaded body is disposed unread, and only the local cache file is
			// reloaded.
			ReloadManifest();

			testConnectionRoutine = null;
		}

		internal static string GetCacheDirectory()
		{
			// GetFullPath resolves Library against the current working directory, giving for
			// example <project>/Library/ResourceManagerCloudCache when the editor runs from the
			// project root.
			return Path.Combine(Path.GetFullPath("Library"), "ResourceManagerCloudCache");
		}
		internal static string GetPlatformCacheDirectory()
		{
			return GetPlatformCacheDirectory(PlatformHelper.PlatformGroupName);
		}
		internal static string GetPlatformCacheDirectory(string platformName)
		{
			return Path.Combine(GetCacheDirectory(), platformName);
		}
		internal static string GetManifestPath()
		{
			return Path.Combine(GetPlatformCacheDirectory(), ManifestFileName);
		}
		internal static string GetManifestPath(string platformName)
		{
			return Path.Combine(GetPlatformCacheDirectory(platformName), ManifestFileName);
		}

		internal static void UpdateCloudConfiguration(CloudConfiguration config)
		{
			configuration = config;

			ResourceCloud.UpdateCloudConfiguration(config);
		}
		internal static void ReloadManifest()
		{
			// Outside the editor nothing is loaded or passed on, and ResourceCloud loads its own
			// manifest.
			if(!UnityEngine.Application.isEditor)
				return;

			string manifestPath = GetManifestPath();

			if(!File.Exists(manifestPath))
				return;

			using(var stream = File.OpenText(manifestPath))
			{
				CloudManifest manifest;

				// If parsing fails neither field changes, but SetManifest below still runs with
				// the current manifest.
				if(Utils.Json.TryDeserialize(stream, out manifest))
				{
					// Later reloads replace Bundles on the existing object. This rebuilds its
					// lookup map and keeps other holders, such as ResourceCloud, seeing the new
					// data.
					if(EditorResourceCloud.manifest == null)
					{
						EditorResourceCloud.manifest = manifest;
					}
					else
					{
						EditorResourceCloud.manifest.Bundles = manifest.Bundles;
					}
				}
			}

			ResourceCloud.SetManifest(manifest);
		}
		/// <summary>
		/// Returns null when the cloud is disabled; otherwise it returns a coroutine handle,
		/// reusing the running one so repeated calls start only one test.
		/// </summary>
		internal static object TestCloudConnection()
		{
			// Don't even test the connection if the cloud type is set to none.
			if(!Enabled)
			{
				failedToConnect = true;
				return null;
			}

			if(testConnectionRoutine != null)
				return testConnectionRoutine;

			testConnectionRoutine = ResourceUpdater.RunCoroutine(TestConnectionRoutine());

			return testConnectionRoutine;
		}
	}
}
