using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CalmAndroid;
using ResourceManager.Cloud;
using ResourceManager.Databases;
using ResourceManager.Rules;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

namespace ResourceManager
{
	/// <summary>
	/// The resource database provides access to cataloged resource files.
	///
	/// The database is loaded from two sources: first the runtime looks for a database that has
	/// been downloaded from the cloud and initializes itself with the downloaded data.  If no
	/// downloaded database is found then it searches StreamingAssets for a bundled database.
	/// </summary>
	public static class ResourceDatabase
	{
		#region Constants
		private const int DefaultResourceListCapacity = 10;
		private const float WeightPerTimeSinceSelection = 3f;
		private const float MaximumWeightTimeSinceSelection = 100f;
		private const float RepeatedSelectionChance = 0.2f;
		internal const string LocalDependencyMapFileName = "localdependencies";
		private const string AndroidJarPrefix = "jar:";
		internal const string ResourceDatabaseFileName = "resourcedb.data";
		#endregion

		#region Variables
		private static List<ResourceBundle> bundleList = new List<ResourceBundle>();
		private static Dictionary<string, ResourceBundle> bundleMap = new Dictionary<string, ResourceBundle>();
		private static List<Resource> resourceList = new List<Resource>();
		private static Dictionary<string, Resource> resourceMap = new Dictionary<string, Resource>();
		private static Dictionary<string, TagCollection> tagMap = new Dictionary<string, TagCollection>();
		private static Dictionary<string, string[]> localBundleDependencies = new Dictionary<string, string[]>();
		private static bool isDownloadingDatabase = false;
		private static ResourceManager.Databases.ResourceDatabaseInfo loadedDatabaseInfo;
		private static Resource[] EmptyResourceArray = new Resource[0];
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the number of registered asset bundles.
		/// </summary>
		public static int BundleCount
		{
			get
			{
				return bundleList.Count;
			}
		}

		/// <summary>
		/// Gets the number of registered resources.
		/// </summary>
		public static int ResourceCount
		{
			get
			{
				return resourceList.Count;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the database is being downloaded from the cloud.
		/// </summary>
		public static bool IsDownloadingDatabase
		{
			get
			{
				return isDownloadingDatabase;
			}
		}

		/// <summary>
		/// Gets the local path where the application's bundled resource database is found.
		/// If the file at this location doesn't exist then it will fail to load.
		/// Platform specific details have been abstracted within the property, so it's safe
		/// to use the same path on all supported platforms.
		/// </summary>
		public static string BundledDatabasePath
		{
			get
			{
				return Path.Combine(Application.streamingAssetsPath, ResourceDatabaseFileName);
			}
		}

		/// <summary>
		/// Gets the local path where a downloaded version of the application's resource database is found.
		/// If the file at this location doesn't exist then the bundled database will be used.
		/// </summary>
		public static string DownloadedDatabasePath
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, ResourceDatabaseFileName);
			}
		}
		#endregion

		#region Construction
		static ResourceDatabase()
		{
			ResourceUpdater.CreateIfNotExisting();

			LoadDatabase();
			LoadLocalDependencyMap();
		}

		private static string GetLocalDependencyMapPath()
		{
			var sasPath = Application.streamingAssetsPath;

			// Android is special because the path is inside a .jar file
			if (sasPath.StartsWith(AndroidJarPrefix))
			{
				// Copy the file to somewhere we can read it regularly
				string outputPath = Path.Combine(Path.GetFullPath(Application.temporaryCachePath), LocalDependencyMapFileName);
				string inputPath = string.Format("{0}/{1}/{2}", sasPath, "LocalBundles", LocalDependencyMapFileName);
				if (AndroidAssets.FileExists(inputPath))
				{
					AndroidAssets.FileExtract(inputPath, outputPath);
				}
				return outputPath;
			}
			else
			{
				sasPath = Path.GetFullPath(sasPath);
				return Path.Combine(Path.Combine(sasPath, "LocalBundles"), LocalDependencyMapFileName);
			}
		}

		/// <summary>
		/// Looks for the Unity generated Manifest file in the LocalBundles directory.
		/// </summary>
		private static void LoadLocalDependencyMap()
		{
			if (LoadEditorLocalDependencyMap())
			{
				return;
			}

			try
			{
				string localDependencyMapPath = GetLocalDependencyMapPath();
				if (!File.Exists(localDependencyMapPath))
				{
					return;
				}

				using (var reader = File.OpenText(localDependencyMapPath))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						int colonIndex = line.IndexOf(':');
						if (colonIndex != -1)
						{
							string bundleID = line.Substring(0, colonIndex).Trim();
							string[] dependencies = line.Substring(colonIndex + 1).Trim().Split(new []{','}, StringSplitOptions.RemoveEmptyEntries);
							if (dependencies != null && dependencies.Length > 0)
							{
								for (int i = 0; i < dependencies.Length; i++)
								{
									dependencies[i] = dependencies[i].Trim();
								}
								localBundleDependencies.Add(bundleID, dependencies);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}

		/// <summary>
		/// Loads the manifest bundle in the editor and gets the bundle dependencies from it.
		/// </summary>
		private static bool LoadEditorLocalDependencyMap()
		{
			if (!Application.isEditor)
			{
				return false;
			}
			string filePath = ResourceEditorLoader.GetEditorLocalManifestBundlePath();
			if (!File.Exists(filePath))
			{
				return false;
			}

			var assetBundle = AssetBundle.LoadFromFile(filePath);
			if (assetBundle == null)
			{
				return false;
			}

			try
			{
				var manifestAsset = assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
				if (manifestAsset == null)
				{
					return false;
				}

				string[] allAssetBundleNames = manifestAsset.GetAllAssetBundles();
				foreach (string assetBundleName in allAssetBundleNames)
				{
					string[] dependencyNames = manifestAsset.GetDirectDependencies(assetBundleName);
					if (dependencyNames != null && dependencyNames.Length > 0)
					{
						string bundleID = ResourceLoader.GetBundleIDFromFilename(assetBundleName);
						var dependencies = new string[dependencyNames.Length];
						for (int i = 0; i < dependencies.Length; i++)
						{
							string dependencyName = ResourceLoader.GetBundleIDFromFilename(dependencyNames[i]);
							dependencies[i] = dependencyName;
						}
						localBundleDependencies.Add(bundleID, dependencies);
					}
				}

				return true;
			}
			finally
			{
				assetBundle.Unload(true);
			}
		}
		#endregion

		#region Database Management
		/// <summary>
		/// Loads the database either from the application's StreamingAssets path or from an
		/// alternate location where it has been downloaded.
		/// </summary>
		private static void LoadDatabase()
		{
			if (!Application.isEditor)
			{
				ExtractBundledDatabase();
				if (!LoadDownloadedDatabase())
				{
					Debug.LogWarning("Failed to load the resource database.\n" +
						"This means that there is no resource database bundled and none has " +
						"been downloaded.\n" +
						"No resources will be available to load.");
				}
			}
			else
			{
				loadedDatabaseInfo = RuntimeEditorHelper.GetEditorDatabase();
				loadedDatabaseInfo.Register();
			}
		}

		/// <summary>
		/// Loads the downloaded resource database if it can be found.
		/// </summary>
		/// <returns><c>true</c> if the database could be loaded; otherwise, <c>false</c>.</returns>
		private static bool LoadDownloadedDatabase()
		{
			string path = DownloadedDatabasePath;
			if (!File.Exists(path))
			{
				return false;
			}

			using (var compressedStream = File.OpenRead(path))
			{
				using (var stream = Compression.CreateDecompressionStream(compressedStream))
				{
					// need to use the compression JSON deserializer
					ResourceManager.Databases.ResourceDatabaseInfo databaseInfo;
					if (Json.TryDeserialize<ResourceManager.Databases.ResourceDatabaseInfo>(stream, false, out databaseInfo))
					{
						loadedDatabaseInfo = databaseInfo;
						loadedDatabaseInfo.Register();
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		/// <summary>
		/// Saves the downloaded database to its <see cref="DownloadedDatabasePath"/>.
		/// </summary>
		private static void SaveDownloadedDatabase()
		{
			string path = DownloadedDatabasePath;
			if (loadedDatabaseInfo.Bundles == null)
			{
				// no database - delete the downloaded one if we have one
				if (File.Exists(path))
				{
					File.Delete(path);
				}
				return;
			}

			string directoryPath = Path.GetDirectoryName(path);
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}

			using (var compressedStream = File.Create(path))
			{
				using (var stream = Compression.CreateCompressionStream(compressedStream, CompressionLevel.BestCompression))
				{
					Json.Serialize(loadedDatabaseInfo, stream, true);
					return;
				}
			}
		}

		/// <summary>
		/// This will extract the bundled database if it is newer than the downloaded database.
		/// </summary>
		private static bool ExtractBundledDatabase()
		{
			string bundledPath = BundledDatabasePath;
			string downloadedPath = DownloadedDatabasePath;

			var downloadedPathInfo = new FileInfo(downloadedPath);
			if (downloadedPathInfo.Exists)
			{
				var downloadedLastWriteTimeUTC = downloadedPathInfo.LastWriteTimeUtc;
				// The possiblity that a file system error corrupted the downloaded file has been deemed unlikely and unworth protecting against
				if (ResourceBuildInfo.BuildDate.ToUniversalTime() <= downloadedLastWriteTimeUTC)
				{
					Debug.LogFormat("The downloaded resource database is newer than the bundled database.");
					return false;
				}
			}

			string downloadedDir = Path.GetDirectoryName(downloadedPath);
			if (!Directory.Exists(downloadedDir))
			{
				Directory.CreateDirectory(downloadedDir);
			}

			if (Application.platform == RuntimePlatform.Android && bundledPath.StartsWith(AndroidJarPrefix))
			{
				if (!AndroidAssets.FileExists(bundledPath))
				{
					Debug.LogWarningFormat("Unable to find a bundled resource database at: {0}", bundledPath);
					return false;
				}

				AndroidAssets.FileExtract(bundledPath, downloadedPath);
				Debug.LogFormat("Extracted the bundled resource database.");
				return true;
			}
			else
			{
				if (!File.Exists(bundledPath))
				{
					Debug.LogWarningFormat("Unable to find a bundled resource database at: {0}", bundledPath);
					return false;
				}

				File.Copy(bundledPath, downloadedPath, true);
				Debug.LogFormat("Extracted the bundled resource database.");
				return true;
			}
		}

		internal static void UnregisterLoadedDatabase()
		{
			loadedDatabaseInfo.Unregister();
			loadedDatabaseInfo = new ResourceManager.Databases.ResourceDatabaseInfo();
		}

		private static IEnumerator DownloadDatabaseFromCloudRoutine()
		{
			try
			{
				isDownloadingDatabase = true;

				yield return ResourceCloud.DownloadManifestAsync();

				var newDatabase = ResourceCloud.GetResourceDatabaseInfo();
				if (newDatabase.Bundles != null)
				{
					ReplaceDatabase(newDatabase);
				}
			}
			finally
			{
				isDownloadingDatabase = false;
			}

			yield break;
		}
		#endregion

		#region Tag Management
		private static TagCollection GetTagCollection(string tagName)
		{
			TagCollection result;
			string tagNameLower = tagName.ToLower();
			if (tagMap.TryGetValue(tagNameLower, out result))
			{
				return result;
			}
			else
			{
				return null;
			}
		}

		private static TagCollection GetOrCreateTagCollection(string tagName)
		{
			TagCollection result;
			string tagNameLower = tagName.ToLower();
			if (!tagMap.TryGetValue(tagNameLower, out result))
			{
				result = new TagCollection(tagName);
				tagMap.Add(tagNameLower, result);
			}
			return result;
		}

		private static void DestroyTagCollection(TagCollection tagCollection)
		{
			string key = tagCollection.Name.ToLower();
			tagMap.Remove(key);
		}
		#endregion

		#region Private Methods
		private static void CollectRandomResources(List<Resource> resourceList, List<Resource> resultList, int maxCount)
		{
			if (resourceList.Count == 1)
			{
				// even if it did not meet the selection weight, there's nothing else to choose from.
				resultList.Add(resourceList[0]);
			}
			else if (resourceList.Count > 0)
			{
				int itemCount = resourceList.Count;
				float totalWeight = 0f;
				for (int i = 0; i < itemCount; i++)
				{
					totalWeight += GetRandomSelectWeight(resourceList[i]);
				}

				while (resultList.Count < maxCount && itemCount > 0)
				{
					if (itemCount > 1)
					{
						float select = Random.value * totalWeight;

						float currentWeight = 0f;
						int index = itemCount - 1;
						for (int i = 0; i < itemCount; i++)
						{
							float weight = GetRandomSelectWeight(resourceList[i]);
							currentWeight += weight;
							if (select <= currentWeight)
							{
								index = i;
								break;
							}
						}

						var resource = resourceList[index];
						totalWeight -= GetRandomSelectWeight(resource);
						resource.OnRandomSelected();

						// remove it from the list and add it to the result list
						resourceList.RemoveAt(index);
						resultList.Add(resource);

						itemCount--;
					}
					else
					{
						// always choose the last one
						var resource = resourceList[0];
						resource.OnRandomSelected();
						resultList.Add(resource);
						resourceList.RemoveAt(0);
						totalWeight = 0f;
						itemCount--;
					}
				}
			}
			resourceList.Clear();
		}

		private static float GetRandomSelectWeight(Resource resource, Resource lastResource = null)
		{
			float result = Math.Min(resource.TimeSinceLastSelection * WeightPerTimeSinceSelection, MaximumWeightTimeSinceSelection);
			if (lastResource == resource)
			{
				result *= RepeatedSelectionChance;
			}
			return result;
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Gets the <see cref="ResourceBundle"/> with the specified ID if it exists,
		/// otherwise it creates a new one.
		/// </summary>
		/// <param name="bundleID">ID of the bundle to get or create.</param>
		/// <returns>The <see cref="ResourceBundle"/> with the specified ID.</returns>
		internal static ResourceBundle GetOrCreateBundle(string bundleID)
		{
			ResourceBundle result;
			string bundleIDLower = bundleID.ToLower();
			if (!bundleMap.TryGetValue(bundleIDLower, out result))
			{
				result = new ResourceBundle(bundleID);
				bundleMap.Add(bundleIDLower, result);
				bundleList.Add(result);
			}
			return result;
		}

		/// <summary>
		/// Registers the resource to the registered resources lists and maps.
		/// </summary>
		/// <param name="resource">The resource to register.</param>
		internal static void RegisterResource(Resource resource)
		{
			// register the resource to the resource maps if it does not already exist.
			string resourcePathLower = resource.Path.ToLower();
			Resource result;
			if (!resourceMap.TryGetValue(resourcePathLower, out result))
			{
				resourceMap.Add(resourcePathLower, resource);
				resourceList.Add(resource);

				// register the tags to the tag maps
				string[] tags = resource.Tags;
				if (tags != null)
				{
					for (int i = 0; i < tags.Length; i++)
					{
						GetOrCreateTagCollection(tags[i]).RegisterResource(resource);
					}
				}
			}
			else if (result != null)
			{
				// conflict with another asset with the same path.
				// the first wins, the second gets ignored.
				Debug.LogErrorFormat("Unable to register resource because a resource with the same path already exists: {0}\nExisting resource from bundle: {1}\nNew resource from bundle: {2}", 
					resource.Path, result.Bundle.AssetBundleID, resource.Bundle.AssetBundleID);
			}
			else
			{
				Debug.LogErrorFormat("Unable to register resource because a resource with the same path already exists: {0}", resource.Path);
			}
		}

		/// <summary>
		/// Registers the resource's tags to the tag maps.
		/// </summary>
		/// <param name="resource">The resource.</param>
		internal static void RegisterResourceTags(Resource resource)
		{
			// register the tags to the tag maps
			string[] tags = resource.Tags;
			if (tags != null)
			{
				for (int i = 0; i < tags.Length; i++)
				{
					GetOrCreateTagCollection(tags[i]).RegisterResource(resource);
				}
			}
		}

		/// <summary>
		/// Unregisters the resource from the registered resources lists and maps.
		/// </summary>
		/// <param name="resource">The resource to unregister.</param>
		internal static void UnregisterResource(Resource resource)
		{
			string resourcePathLower = resource.Path.ToLower();
			if (resourceList.Remove(resource))
			{
				resourceMap.Remove(resourcePathLower);

				// remove the resources from the tag map and clean up empty tag lists.
				string[] tags = resource.Tags;
				if (tags != null)
				{
					for (int i = 0; i < tags.Length; i++)
					{
						var tagCollection = GetTagCollection(tags[i]);
						if (tagCollection != null && tagCollection.UnregisterResource(resource) && tagCollection.IsEmpty)
						{
							DestroyTagCollection(tagCollection);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the dependencies for the specified bundle.
		/// This will always query from the Unity generated manifest file which
		/// tells which bundles can be re-used when they are referenced by multiple bundles.
		/// </summary>
		/// <param name="bundleID">Bundle ID.</param>
		/// <returns>
		/// The names of the files to preload corresponding to the dependent bundles or <c>null</c> if none were available.
		/// </returns>
		internal static string[] GetLocalBundleDependencies(string bundleID)
		{
			string[] dependencies;
			if (localBundleDependencies.TryGetValue(bundleID, out dependencies))
			{
				return dependencies;
			}
			else
			{
				return null;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Sets the endpoint of the local cloud via run-time code, overriding the cloud endpoint.
		/// </summary>
		[Obsolete("This method will no longer be supported in future versions. Please set the configuration using the editor, rather than setting it at run-time.")]
		public static void SetLocalCloudEndpoint(string endpointUrl)
		{
			ResourceCloud.UpdateCloudConfiguration(new CloudConfiguration("LocalCloud", CloudType.LocalCloud, endpointUrl));
		}

		/// <summary>
		/// Replaces the current database with a new one.
		/// This method does not guarantee that any existing assets cataloged in the new database
		/// will have the same IDs as they did in the old database.  Therefore this method
		/// should only be used sparingly, before any assets whatsoever are registered in the database,
		/// or right after the old database is unloaded via <see cref="Resource.UnloadAll"/>.
		/// </summary>
		/// <param name="databaseInfo">The new database info.</param>
		public static void ReplaceDatabase(ResourceManager.Databases.ResourceDatabaseInfo databaseInfo)
		{
			UnregisterLoadedDatabase();
			loadedDatabaseInfo = databaseInfo;
			SaveDownloadedDatabase();
			loadedDatabaseInfo.Register();
		}

		/// <summary>
		/// Reloads the database using the downloaded database if it exists.
		/// </summary>
		public static void ReloadDatabase()
		{
			UnregisterLoadedDatabase();
			LoadDownloadedDatabase();
		}

		/// <summary>
		/// Downloads the database from the manifest URL as specified in the <see cref="ResourceCloudConfiguration"/>
		/// and dynamically loads it, replacing the previous downloaded database.
		///
		/// The runtime resource database will continue referencing the bundled version of the
		/// database until this method completes.
		/// </summary>
		public static void DownloadDatabaseFromCloud()
		{
			if (!ResourceCloud.Enabled)
			{
				return;
			}

			isDownloadingDatabase = true;
			ResourceUpdater.RunCoroutine(DownloadDatabaseFromCloudRoutine());
		}

		/// <summary>
		/// Registers an external bundle source.
		/// </summary>
		/// <param name="externalSource">The external source</param>
		public static void RegisterExternalSource(IExternalBundleSource externalSource)
		{
			if (externalSource == null)
			{
				throw new ArgumentNullException("externalSource");
			}
			ResourceLoader.RegisterExternalSource(externalSource);
		}

		/// <summary>
		/// Unregisters an external bundle source.
		/// </summary>
		/// <param name="externalSource">The external source</param>
		public static void UnregisterExternalSource(IExternalBundleSource externalSource)
		{
			if (externalSource == null)
			{
				throw new ArgumentNullException("externalSource");
			}
			ResourceLoader.UnregisterExternalSource(externalSource);
		}

		/// <summary>
		/// Gets a <see cref="ResourceBundle"/> by its index.
		/// </summary>
		/// <param name="index">The index of the resource bundle in the resource database, ranged from 0 inclusive to <see cref="BundleCount"/> - 1.</param>
		/// <returns>The resource bundle.</returns>
		/// <exception cref="ArgumentOutOfRangeException">The <paramref name="index"/> is out of range.</exception>
		public static ResourceBundle GetBundle(int index)
		{
			if (index < 0 || index >= bundleList.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return bundleList[index];
		}

		/// <summary>
		/// Finds a <see cref="ResourceBundle"/> related with a resource by its bundle identifier.
		/// </summary>
		/// <param name="bundleID">The asset bundle identifier, the same value is returned by <see cref="ResourceBundle.AssetBundleID"/>.</param>
		/// <returns>The resource bundle, otherwise returns <c>null</c>.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="bundleID"/> is null.</exception>
		public static ResourceBundle FindBundle(string bundleID)
		{
			if (bundleID == null)
			{
				throw new ArgumentNullException("bundleID");
			}
			ResourceBundle bundle;
			if (bundleMap.TryGetValue(bundleID.ToLower(), out bundle))
			{
				return bundle;
			}
			return null;
		}

		/// <summary>
		/// Gets a <see cref="Resource"/> by its index.
		/// </summary>
		/// <param name="index">The index of the resource in the resource database, ranged from 0 inclusive to <see cref="ResourceCount"/> - 1.</param>
		/// <returns>The resource.</returns>
		/// <exception cref="ArgumentOutOfRangeException">The <paramref name="index"/> is out of range.</exception>
		public static Resource GetResource(int index)
		{
			if (index < 0 || index >= resourceList.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return resourceList[index];
		}

		/// <summary>
		/// Finds a <see cref="Resource"/> by its full path in the project.
		/// </summary>
		/// <param name="assetPath">The full asset path in the project.</param>
		/// <returns>The resource, otherwise returns <c>null</c>.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="assetPath"/> is null.</exception>
		public static Resource FindResource(string assetPath)
		{
			if (assetPath == null)
			{
				throw new ArgumentNullException("assetPath");
			}

			Resource resource;
			string assetPathLower = assetPath.ToLower();
			if (resourceMap.TryGetValue(assetPathLower, out resource))
			{
				return resource;
			}
			return null;
		}

		/// <summary>
		/// Finds a <see cref="Resource"/> by its name.
		/// If there are multiple resources with the same name, the first match is returned.
		/// </summary>
		/// <param name="resourceName">Resource name without any extensions.</param>
		/// <returns>The resource.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="resourceName"/> is null.</exception>
		public static Resource FindResourceWithName(string resourceName)
		{
			if (resourceName == null)
			{
				throw new ArgumentNullException("resourceName");
			}

			int count = resourceList.Count;
			for (int i = 0; i < count; i++)
			{
				if (string.Equals(resourceList[i].Name, resourceName))
				{
					return resourceList[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Finds a <see cref="Resource"/> by its file name.
		/// If there are multiple resources with the same file name, the first match is returned.
		/// </summary>
		/// <param name="fileName">File name including extension.</param>
		/// <returns>The resource.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="fileName"/> is null.</exception>
		public static Resource FindResourceWithFileName(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			int count = resourceList.Count;
			for (int i = 0; i < count; i++)
			{
				if (string.Equals(resourceList[i].FileName, fileName))
				{
					return resourceList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Gets all resources of the specified type which match the specified filter rules.
		/// </summary>
		/// <param name="type">The expected type.</param>
		/// <param name="filterRules">The filter rules.</param>
		/// <param name="list">The list to populate with resources matching the type and filters, cannot be null.</param>
		/// <param name="onlyPreloaded">if set to <c>true</c> to only return resources which are already loaded or started loading; otherwise returns all resources.</param>
		/// <exception cref="ArgumentNullException">If the <paramref name="type"/>, or <paramref name="filterRules"/>, is null.</exception>
		public static void GetResources(Type type, ResourceFilterRules filterRules, List<Resource> list, bool onlyPreloaded = false)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (filterRules == null)
			{
				throw new ArgumentNullException("filterRules");
			}

			int count = resourceList.Count;
			for (int i = 0; i < count; i++)
			{
				var resource = resourceList[i];
				if (resource.MatchType(type) && filterRules.IsMatch(resource))
				{
					if (!list.Contains(resource))
					{
						if (!onlyPreloaded || resource.IsLoaded || resource.IsLoading)
						{
							list.Add(resource);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets all resources of the specified type which match the specified filter rules.
		/// </summary>
		/// <param name="type">The expected type.</param>
		/// <param name="filterRules">The filter rules.</param>
		/// <returns>The array of resources.</returns>
		/// <param name="onlyPreloaded">if set to <c>true</c> to only return resources which are already loaded or started loading; otherwise returns all resources.</param>
		/// <exception cref="ArgumentNullException">If the <paramref name="type"/>, or <paramref name="filterRules"/>, is null.</exception>
		public static Resource[] GetResources(Type type, ResourceFilterRules filterRules, bool onlyPreloaded = false)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (filterRules == null)
			{
				throw new ArgumentNullException("filterRules");
			}

			var list = new List<Resource>(DefaultResourceListCapacity);
			GetResources(type, filterRules, list, onlyPreloaded);
			return list.ToArray();
		}

		/// <summary>
		/// Gets a random resource of the specified type which match the specified filter rules.
		/// Randomness factors are the weights which were determined by the chosen selection rules,
		/// and the number of times the resource was previously selected.
        /// So a rarely selected resource (or never if its the first time filtering) have a higher chance for the selection.
		/// </summary>
		/// <param name="type">The expected type.</param>
		/// <param name="filterRules">The filter rules.</param>
        /// <param name="onlyPreloaded">if set to <c>true</c> to only return resources which are already loaded or started loading; otherwise returns all resources.</param>
		/// <param name="lastResource">The resource which was loaded last, or <c>null</c> if not needed.  This will ensure that last resource is no more likely to reappear than any other.</param>
		/// <returns>The shuffle resource resources.</returns>
		/// <exception cref="ArgumentNullException">If the <paramref name="type"/>, or <paramref name="filterRules"/>, is null.</exception>
		public static Resource GetRandomResource(Type type, ResourceFilterRules filterRules, bool onlyPreloaded = false, Resource lastResource = null)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (filterRules == null)
			{
				throw new ArgumentNullException("filterRules");
			}

			var resources = new List<Resource>(DefaultResourceListCapacity);
			GetResources(type, filterRules, resources, onlyPreloaded);
			if (resources.Count == 0)
			{
				return null;
			}
			if (resources.Count == 1)
			{
				return resources[0];
			}

			int total = resources.Count;

			// sort the result list by the reference count if it has not been sorted.
			// the lower the count the first placed it will be.
			resources.Sort();

			int lowestRefCount = resources[0].ReferenceCount;
			int count = total;
			float totalWeight = GetRandomSelectWeight(resources[0], lastResource);
			for (int i = 1; i < total; i++)
			{
				if (resources[i].ReferenceCount == lowestRefCount)
				{
					totalWeight += GetRandomSelectWeight(resources[i], lastResource);
				}
				else
				{
					count = i;
					break;
				}
			}

			Resource result = null;
			if (count == 1)
			{
				result = resources[0];
			}
			else
			{
				float select = Random.value * totalWeight;
				float currentWeight = 0f;
				for (int i = 0; i < count; i++)
				{
					float weight = GetRandomSelectWeight(resources[i], lastResource);
					currentWeight += weight;
					if (select <= currentWeight)
					{
						result = resources[i];
						break;
					}
				}

				if (result == null)
				{
					result = resources[0];
				}
			}

			result.OnRandomSelected();
			return result;
		}

		/// <summary>
		/// Gets all resources of the specified type which match the specified filter rules, more frequently selected
		/// resources have a lower chance for selection.
		/// </summary>
		/// <param name="type">The expected type.</param>
		/// <param name="filterRules">The filter rules.</param>
		/// <param name="count">Total number of resources to return.</param>
		/// <param name="allowDuplicates">if set to <c>true</c> allow duplicate selection; otherwise only returns unique resources.</param>
		/// <param name="resultList">The list to populate with the resources.</param>
        /// <param name="onlyPreloaded">if set to <c>true</c> to only return resources which are already loaded or started loading; otherwise returns all resources.</param>
		/// <exception cref="ArgumentNullException">If the <paramref name="type"/>, <paramref name="filterRules"/>, or <paramref name="resultList"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"> If the <paramref name="count"/> is negative.</exception>
		public static void GetRandomResources(Type type, ResourceFilterRules filterRules, int count, bool allowDuplicates, List<Resource> resultList, bool onlyPreloaded = false)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (filterRules == null)
			{
				throw new ArgumentNullException("filterRules");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if (resultList == null)
			{
				throw new ArgumentNullException("resultList");
			}

			if (count == 0)
			{
				return;
			}

			var resources = new List<Resource>(DefaultResourceListCapacity);
			GetResources(type, filterRules, resources, onlyPreloaded);
			if (resources.Count == 0)
			{
				return;
			}

			int total = resources.Count;
			do
			{
				// sort the result list by the reference count if it has not been sorted.
				// the lower the count the first placed it will be.
				resources.Sort();

				int lastRefCount = 0;
				var categoryResources = new List<Resource>(total);
				for (int i = 0; i < total; i++)
				{
					var resource = resources[i];
					int refCount = resource.ReferenceCount;
					if (refCount != lastRefCount)
					{
						lastRefCount = refCount;

						// collecting the random resources based on weights and time since last selection.
						CollectRandomResources(categoryResources, resultList, count);
						if (resultList.Count >= count)
						{
							break;
						}
					}
					categoryResources.Add(resource);
				}

				CollectRandomResources(categoryResources, resultList, count);
			}
			while (allowDuplicates && resultList.Count < count);
		}

		/// <summary>
		/// Gets all resources of the specified type which match the specified filter rules, more frequently selected
		/// resources have a lower chance for selection.
		/// </summary>
		/// <param name="type">The expected type.</param>
		/// <param name="filterRules">The filter rules.</param>
		/// <param name="count">Total number of resources to return.</param>
		/// <param name="allowDuplicates">if set to <c>true</c> allow duplicate selection; otherwise only returns unique resources.</param>
		/// <param name="onlyPreloaded">if set to <c>true</c> to only return resources which are already loaded or started loading; otherwise returns all resources.</param>
		/// <returns>The resources.</returns>
		/// <exception cref="ArgumentNullException">If the <paramref name="type"/>, or <paramref name="filterRules"/>, is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"> If the <paramref name="count"/> is negative.</exception>
		public static Resource[] GetRandomResources(Type type, ResourceFilterRules filterRules, int count, bool allowDuplicates, bool onlyPreloaded = false)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (filterRules == null)
			{
				throw new ArgumentNullException("filterRules");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}

			if (count == 0)
			{
				return EmptyResourceArray;
			}

			var resultList = new List<Resource>(count);
			GetRandomResources(type, filterRules, count, allowDuplicates, resultList, onlyPreloaded);
			return resultList.ToArray();
		}

		/// <summary>
		/// Gets all resources which have the specified tag.
		/// </summary>
		/// <param name="tag">The resource tag.</param>
		/// <param name="resources">The list to populate with the resources.</param>
		/// <exception cref="ArgumentNullException">If the <paramref name="tag"/>, or <paramref name="resources"/>, is null.</exception>
		public static void GetTaggedResources(string tag, List<Resource> resources)
		{
			if (tag == null)
			{
				throw new ArgumentNullException("tag");
			}
			if (resources == null)
			{
				throw new ArgumentNullException("resources");
			}

			var tagCollection = GetTagCollection(tag);
			if (tagCollection != null)
			{
				tagCollection.CollectAll(resources);
			}
		}

		/// <summary>
		/// Gets all resources which have the specified tag.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <returns>The array of resources, empty if none have the tag.</returns>
		/// <exception cref="ArgumentNullException">If the <paramref name="tag"/> is null.</exception>
		public static Resource[] GetTaggedResources(string tag)
		{
			if (tag == null)
			{
				throw new ArgumentNullException("tag");
			}

			var resources = new List<Resource>();
			GetTaggedResources(tag, resources);
			return resources.ToArray();
		}
		#endregion

		#region Sub-classes
		private class TagCollection
		{
			#region Properties
			public string Name
			{
				get
				{
					return name;
				}
			}

			public int ResourceCount
			{
				get
				{
					return resources.Count;
				}
			}

			public bool IsEmpty
			{
				get
				{
					return resources.Count == 0;
				}
			}
			#endregion
			
			#region Variables
			private readonly string name;
			private List<Resource> resources = new List<Resource>();
			#endregion
			
			#region Construction
			internal TagCollection(string name)
			{
				this.name = name;
			}
			#endregion
			
			#region Methods
			internal void RegisterResource(Resource resource)
			{
				if (!resources.Contains(resource))
				{
					resources.Add(resource);
				}
			}

			internal bool UnregisterResource(Resource resource)
			{
				return resources.Remove(resource);
			}

			internal void CollectAll(List<Resource> resources)
			{
				resources.AddRange(this.resources);
			}
			#endregion		
		}
		#endregion
	}
}
