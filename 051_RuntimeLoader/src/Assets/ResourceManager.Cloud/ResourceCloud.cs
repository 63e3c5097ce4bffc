using ResourceManager.Cloud.Clouds;
using ResourceManager.Databases;
using ResourceManager.Network.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using UnityEngine;
using Utils;
using Debug = UnityEngine.Debug;

namespace ResourceManager.Cloud
{
	/// <summary>
	/// Handles the downloading of manifests and resource bundles from the cloud.
	/// </summary>
	internal static class ResourceCloud
	{
		internal const string ConfigurationName = "CloudConfig";
		internal const string ConfigurationFileName = "CloudConfig.json";
		internal const string ManifestFileName = "manifest.json";
		internal const string LocalManifestName = "LocalCloudManifest";
		internal const string LocalManifestFileName = "LocalCloudManifest.json";

		private static CloudConfiguration configuration = CloudConfiguration.Default;
		private static CloudManifest manifest = null;
		private static bool hasDownloadedManifest = false;
		private static ICloud cloudImplementation = null;

		internal static bool Enabled
		{
			get
			{
				return configuration.cloudType != CloudType.None;
			}
		}
		internal static ICloud CloudImplementation
		{
			get
			{
				return cloudImplementation;
			}
		}

		static ResourceCloud()
		{
			if(!Debug.isDebugBuild)
			{
				Debug.Log("The resource cloud is disabled in release builds.");

				return;
			}

			LoadCloudConfiguration();
			CreateCloudImplementation();
			LoadCloudManifest();
			DownloadManifestIfMissing();
		}

		[RuntimeInitializeOnLoadMethod]
		private static void InitializeInRuntime()
		{ }

		/// <summary>
		/// Throws an exception if cloudImplementation is null.
		/// </summary>
		private static void CheckCloudImplementation()
		{
			if(cloudImplementation == null)
				throw new InvalidOperationException("No cloud implementation has been set. How did we get here?");
		}
		/// <summary>
		/// Creates the cloud implementation from the current configuration.
		/// </summary>
		private static void CreateCloudImplementation()
		{
			if(configuration.cloudType == CloudType.None)
			{
				if(!Application.isEditor)
					Debug.Log("No cloud has been enabled for this build.");

				cloudImplementation = null;

				return;
			}

			if(!Application.isEditor)
				Debug.LogFormat("Cloud Implementation enabled: {0}", configuration.cloudType);

			try
			{
				switch(configuration.cloudType)
				{
					case CloudType.LocalCloud:
						ICredentials credentials = null;

						if(!string.IsNullOrEmpty(configuration.username))
							credentials = new NetworkCredential(configuration.username, configuration.password ?? string.Empty);

						cloudImplementation = new LocalCloud(configuration.endpoint, credentials);

						break;
					case CloudType.AmazonCloud:
						cloudImplementation = new AmazonCloud(configuration.endpoint, configuration.username, configuration.password, configuration.region);

						break;
				}
			}
			catch(Exception e)
			{
				Debug.LogError("Unable to create resource cloud implementation due to exception.\nSee details below.");
				Debug.LogException(e);

				configuration.cloudType = CloudType.None;
				cloudImplementation = null;
			}
		}
		/// <summary>
		/// Attempts to load a cloud configuration from the following sources:
		/// the editor configuration in a current editor session,
		/// CloudConfig in Resources.
		/// </summary>
		private static void LoadCloudConfiguration()
		{
			try
			{
				if(LoadCloudConfigurationEditor())
					return;

				TextAsset configurationFile = Resources.Load<TextAsset>(ConfigurationName);

				if(configurationFile == null)
				{
					Debug.Log("No cloud configuration was found in the build.");

					return;
				}

				string content = configurationFile.text;

				Resources.UnloadAsset(configurationFile);
				configurationFile = null;

				if(Json.TryDeserialize(content, ref configuration))
				{
					// Only decrypt the password if there's a password and this is no the editor.
					if(!string.IsNullOrEmpty(configuration.password))
					{
						try
						{
							byte[] encryptedPassword = Convert.FromBase64String(configuration.password);
							configuration.password = EncryptionHelper.DecryptText(encryptedPassword);
						}
						catch(Exception e)
						{
							configuration.password = null;

							Debug.LogException(e);
						}
					}
				}
				else
				{
					Debug.LogError("Failed to deserialize the cloud configuration.");

					configuration = CloudConfiguration.Default;
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);

				configuration = CloudConfiguration.Default;
			}
		}
		/// <summary>
		/// Attempts to get the cloud configuration from the editor config, if possible.
		/// </summary>
		/// <returns>True if editor config was checked.</returns>
		private static bool LoadCloudConfigurationEditor()
		{
			if(!Application.isEditor)
				return false;

			configuration = EditorResourceCloud.Configuration;

			return true;
		}
		/// <summary>
		/// Attempts to get load the cloud manifest from the editor cache or runtime Resources.
		/// </summary>
		private static void LoadCloudManifest()
		{
			try
			{
				if(LoadCloudManifestEditor())
					return;

				TextAsset manifestFile = Resources.Load<TextAsset>(LocalManifestName);

				if(manifestFile == null)
					return;

				string content = manifestFile.text;

				Resources.UnloadAsset(manifestFile);
				manifestFile = null;

				if(!Json.TryDeserialize(content, ref manifest))
					manifest = null;
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}
		/// <summary>
		/// Attempts to get load the cloud manifest from the editor cache.
		/// </summary>
		/// <returns>True if the cloud manifest was retrieved from the editor configuration.</returns>
		private static bool LoadCloudManifestEditor()
		{
			if(!Application.isEditor)
				return false;

			manifest = EditorResourceCloud.Manifest;

			return manifest != null;
		}
		/// <summary>
		/// Downloads the manifest from the cloud, if possible and there is no local manifest present.
		/// </summary>
		private static void DownloadManifestIfMissing()
		{
			if(manifest != null)
				return;

			if(configuration.cloudType == CloudType.None)
				return;

			if(!Application.isPlaying)
				return;

			CheckCloudImplementation();

			var loadRequest = cloudImplementation.DownloadManifest(PlatformHelper.PlatformGroupName);

			while(!loadRequest.IsDone)
			{ }

			hasDownloadedManifest = true;

			if(loadRequest.HasError)
			{
				Debug.LogErrorFormat("Failed to download the cloud manifest from: {0}\nError: {1}", loadRequest.OriginalURL, loadRequest.Error);

				loadRequest.Dispose();

				return;
			}

			long responseCode = loadRequest.ResponseCode;
			string reply = loadRequest.Text;

			loadRequest.Dispose();

			if(responseCode < 200 || responseCode >= 300)
			{
				Debug.LogErrorFormat("Failed to download the cloud manifest from: {0}\nResponse code: {1}", loadRequest.OriginalURL, responseCode);

				return;
			}

			if(!Json.TryDeserialize(reply, ref manifest))
				manifest = null;
		}

		internal static void UpdateCloudConfiguration(CloudConfiguration config)
		{
			configuration = config;

			CreateCloudImplementation();
		}
		/// <summary>
		/// Downloads the manifest from the cloud, if possible and it hasn't been downloaded yet.
		/// </summary>
		internal static IEnumerator DownloadManifestAsync()
		{
			if(configuration.cloudType == CloudType.None)
				yield break;

			if(!Application.isPlaying)
				yield break;

			// Don't download the manifest again if it's already been done earlier.
			if(hasDownloadedManifest)
				yield break;

			CheckCloudImplementation();

			var loadRequest = cloudImplementation.DownloadManifest(PlatformHelper.PlatformGroupName);

			yield return loadRequest;

			hasDownloadedManifest = true;

			if(loadRequest.HasError)
			{
				Debug.LogErrorFormat("Failed to download the cloud manifest from: {0}\nError: {1}", loadRequest.OriginalURL, loadRequest.Error);

				loadRequest.Dispose();

				yield break;
			}

			long responseCode = loadRequest.ResponseCode;
			string reply = loadRequest.Text;

			loadRequest.Dispose();

			if(responseCode < 200 || responseCode >= 300)
			{
				Debug.LogErrorFormat("Failed to download the cloud manifest from: {0}\nResponse code: {1}", loadRequest.OriginalURL, responseCode);

				yield break;
			}

			CloudManifest tempManifest = null;

			if(Json.TryDeserialize(reply, ref tempManifest))
				manifest = tempManifest;
		}
		/// <summary>
		/// Gets a copy of the database information from the cloud.
		/// </summary>
		internal static ResourceDatabaseInfo GetResourceDatabaseInfo()
		{
			if(manifest == null)
				return new ResourceDatabaseInfo(null);

			var cloudBundles = manifest.Bundles;

			if(cloudBundles == null)
				return new ResourceDatabaseInfo(null);

			ResourceBundleInfo[] bundleInfo = new ResourceBundleInfo[cloudBundles.Length];

			for(int i = 0; i < cloudBundles.Length; ++i)
			{
				var cloudBundle = cloudBundles[i];
				var cloudResources = cloudBundle.Resources;
				int cloudResourcesCount = (cloudResources != null ? cloudResources.Length : 0);
				ResourceInfo[] resourceInfo = new ResourceInfo[cloudResourcesCount];

				for(int c = 0; c < cloudResourcesCount; ++c)
				{
					var cloudResource = cloudResources[c];

					resourceInfo[c] = new ResourceInfo(cloudResource.AssetPath, cloudResource.AssetTypes, cloudResource.Tags, cloudResource.MetaData);
				}

				bundleInfo[i] = new ResourceBundleInfo(cloudBundle.BundleID, resourceInfo);
			}

			return new ResourceDatabaseInfo(bundleInfo);
		}
		/// <summary>
		/// Sets the current cloud manifest.
		/// </summary>
		/// <param name="manifest">The manifest to set.</param>
		internal static void SetManifest(CloudManifest manifest)
		{
			ResourceCloud.manifest = manifest;
		}
		/// <summary>
		/// Gets the bundle cache directory.
		/// </summary>
		internal static string GetBundleCacheDirectory()
		{
			return Path.Combine(Path.GetFullPath(Application.temporaryCachePath), "LocalCloudBundles");
		}
		/// <summary>
		/// Gets the path to where the resource bundle would be put in the cache.
		/// </summary>
		internal static string GetBundleCachePath(string bundleID, uint crc)
		{
			string fileName = ResourceLoader.GetBundleFileNameFromID(bundleID);

			fileName = string.Format("{0}{1}{2:x8}", fileName, '!', crc);

			return Path.Combine(GetBundleCacheDirectory(), fileName);
		}
		/// <summary>
		/// Gets the bundles that the bundle represented by bundleID depends on.
		/// </summary>
		/// <param name="bundleID">The bundle ID of the resource bundle to get the dependencies for.</param>
		internal static string[] GetBundleDependencies(string bundleID)
		{
			// If the manifest doesn't exist, this shouldn't do anything.
			if(manifest == null)
				return null;

			var manifestBundles = manifest.Bundles;
			CloudManifest.Bundle bundle = null;

			for(int i = 0; i < manifestBundles.Length; ++i)
			{
				if(string.Equals(manifestBundles[i].BundleID, bundleID))
					bundle = manifestBundles[i];
			}

			if(bundle != null)
				return bundle.DependencyBundleIDs;

			return null;
		}
		/// <summary>
		/// Downloads and stores the resource cloud bassedt on bundleID into the cache.
		/// </summary>
		/// <param name="bundleID">The resource cloud bundle to cache.</param>
		/// <param name="crc">The optional CRC from the cache request.</param>
		internal static object DownloadBundleToCache(string bundleID, uint crc)
		{
			if(bundleID == null)
				throw new ArgumentNullException("bundleID");
			
			if(!BundleExists(bundleID))
				return null;

			uint manifestCRC = GetBundleCRC(bundleID);

			if(crc != 0 && manifestCRC != crc)
				return null;

			string cachePath = GetBundleCachePath(bundleID, manifestCRC);

			if(File.Exists(cachePath))
				return null;

			CheckCloudImplementation();

			string platformName = PlatformHelper.PlatformGroupName;

			return ResourceUpdater.RunCoroutine(cloudImplementation.DownloadBundleToCache(platformName, bundleID, manifestCRC));
		}
		/// <summary>
		/// Gets if the cloud contains a bundle with the given bundleID.
		/// </summary>
		public static bool BundleExists(string bundleID)
		{
			if(bundleID == null)
				throw new ArgumentNullException("bundleID");

			return manifest != null && manifest.BundleExists(bundleID);
		}
		/// <summary>
		/// Gets the current CRC associated with bundleID in the manifest.
		/// </summary>
		/// <param name="bundleID">The bundle ID to get the CRC for.</param>
		/// <returns>The CRC associated with bundleID in the manifest; or 0 if it doesn't exist.</returns>
		public static uint GetBundleCRC(string bundleID)
		{
			uint manifestCRC = 0;

			if(manifest != null)
			{
				var manifestBundle = manifest.GetBundle(bundleID);

				if(manifestBundle != null)
					manifestCRC = manifestBundle.CRC;
			}

			return manifestCRC;
		}
		/// <summary>
		/// Downloads a resource bundle from the cloud. If the resource bundle specified isn't in the manifest, this method will return null.
		/// If a CRC is specified and it doesn't match the latest CRC from the manifest, this method will return null.
		/// If the resource bundle is just pulled from disk, the returned object will return IsDone as true.
		/// </summary>
		/// <param name="resourceBundle">The resource bundle to download.</param>
		/// <param name="crc">The optional crc for downloading this bundle.</param>
		/// <returns>The created resource bundle load request.</returns>
		public static ResourceBundleLoadRequest DownloadBundle(ResourceBundle resourceBundle, uint crc)
		{
			if(resourceBundle == null)
				throw new ArgumentNullException("resourceBundle");

			string bundleID = resourceBundle.AssetBundleID;

			// If the manifest doesn't exist, this shouldn't do anything.
			if(!BundleExists(bundleID))
				return null;

			uint manifestCRC = GetBundleCRC(bundleID);

			if(crc != 0 && manifestCRC != crc)
				return null;

			string cachePath = GetBundleCachePath(bundleID, manifestCRC);

			if(File.Exists(cachePath))
			{
				var loadRequest = AssetBundleLoader.LoadFromFileAsync(cachePath, manifestCRC);

				if(loadRequest != null)
					return new ResourceBundleLoadRequest(resourceBundle, loadRequest);
			}

			CheckCloudImplementation();

			string platformName = PlatformHelper.PlatformGroupName;

			return cloudImplementation.DownloadBundle(platformName, resourceBundle, manifestCRC);
		}
	}
}
