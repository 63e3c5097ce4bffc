using System;
using System.Collections.Generic;
using System.IO;
using CalmAndroid;
using ResourceManager.Cloud;
using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// Finds where a resource bundle's file comes from and starts loading it.
	///
	/// A bundle shipped in StreamingAssets/LocalBundles loads from there, with the dependencies named in the local
	/// dependency map. Any other bundle is asked of the registered external bundle sources in their order, the lowest
	/// first; the first source that answers with a load request serves the bundle and names its dependencies.
	/// </summary>
	internal static class ResourceLoader
	{
		#region Constants
		internal const string LocalBundlesFolderName = "LocalBundles";
		private const string BundleFileExtension = ".bundle";
		private const string AndroidJarPrefix = "jar:";
		#endregion

		#region Variables
		private static List<IExternalBundleSource> externalSources = new List<IExternalBundleSource>();
		#endregion

		#region Construction
		static ResourceLoader()
		{
			RegisterExternalSource(new CloudBundleSource());
		}
		#endregion

		#region Bundle Names
		/// <summary>
		/// Gets the name of a bundle's file from the bundle identifier.
		/// </summary>
		internal static string GetBundleFileNameFromID(string bundleID)
		{
			if (bundleID == null)
			{
				throw new ArgumentNullException("bundleID");
			}
			return bundleID.ToLowerInvariant() + BundleFileExtension;
		}

		/// <summary>
		/// Gets the bundle identifier from the name of the bundle's file.
		/// </summary>
		internal static string GetBundleIDFromFilename(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (fileName.EndsWith(BundleFileExtension, StringComparison.OrdinalIgnoreCase))
			{
				return fileName.Substring(0, fileName.Length - BundleFileExtension.Length);
			}
			return fileName;
		}

		/// <summary>
		/// Gets the path where the application ships the bundle, if it does.
		/// </summary>
		internal static string GetLocalBundlePath(string bundleID)
		{
			return string.Format("{0}/{1}/{2}", Application.streamingAssetsPath, LocalBundlesFolderName, GetBundleFileNameFromID(bundleID));
		}
		#endregion

		#region External Sources
		internal static void RegisterExternalSource(IExternalBundleSource externalSource)
		{
			if (externalSources.Contains(externalSource))
			{
				return;
			}

			// keep the sources in their order; sources of the same order in the order they were registered
			var sources = new List<IExternalBundleSource>(externalSources);
			int index = sources.FindIndex(source => source.Order > externalSource.Order);
			sources.Insert(index < 0 ? sources.Count : index, externalSource);
			externalSources = sources;
		}

		internal static void UnregisterExternalSource(IExternalBundleSource externalSource)
		{
			var sources = new List<IExternalBundleSource>(externalSources);
			sources.Remove(externalSource);
			externalSources = sources;
		}
		#endregion

		#region Loading
		/// <summary>
		/// Starts loading the bundle's file from where it is found.
		/// </summary>
		/// <param name="resourceBundle">The bundle to load.</param>
		/// <param name="dependencyIDs">The bundles it depends on, or <c>null</c> if none.</param>
		/// <returns>The load request; it has failed if no source has the bundle.</returns>
		internal static ResourceBundleLoadRequest LoadBundle(ResourceBundle resourceBundle, out string[] dependencyIDs)
		{
			string bundleID = resourceBundle.AssetBundleID;
			string localPath = GetLocalBundlePath(bundleID);
			if (LocalBundleExists(localPath))
			{
				dependencyIDs = ResourceDatabase.GetLocalBundleDependencies(bundleID);
				return new ResourceBundleLoadRequest(resourceBundle, AssetBundleLoader.LoadFromFileAsync(localPath, 0));
			}

			foreach (var source in externalSources)
			{
				var loadRequest = source.LoadAssetBundle(resourceBundle, bundleID, 0);
				if (loadRequest != null)
				{
					dependencyIDs = source.GetAssetBundleDependencies(bundleID);
					return loadRequest;
				}
			}

			dependencyIDs = null;
			var failedRequest = new ResourceBundleLoadRequest(resourceBundle);
			failedRequest.SetFailed(string.Format("The asset bundle {0} is neither a local bundle nor found by any external bundle source.", bundleID));
			return failedRequest;
		}

		private static bool LocalBundleExists(string path)
		{
			if (path.StartsWith(AndroidJarPrefix))
			{
				return AndroidAssets.FileExists(path);
			}
			return File.Exists(path);
		}
		#endregion
	}
}
