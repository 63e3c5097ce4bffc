using System;
using System.IO;
using CalmAndroid;
using LibraryContent.Database;
using UnityEngine;
using Utils;

namespace LibraryContent
{
    /// <summary>
    /// Controller for caching sources of content (such as asset files), by checking availability, storing and retrieving cached or locally bundled sources.
    /// </summary>
    public sealed class ContentCache
    {
        private const string StorageLocation = "Cache/Content";

        private const string AndroidJarPathPrefix = "jar:";

        /// <summary>
        /// The relative directory where bundled content asset files can be looked up.
        /// </summary>
        internal const string BundledContentFileDirectory = "BundledAssetFiles";
        /// <summary>
        /// The name format of bundled content asset files.
        /// </summary>
        internal const string BundledContentFileNameFormat = "{0}_{1}.data";

        private ContentCacheStorage storage = new ContentCacheStorage(StorageLocation);

        /// <summary>
        /// The maximum size in bytes the cache is allowed to use. If the limit is decreased bellow the currently cached size,
        /// cached content entries will be evicted until under the threshold. Caching is disabled using a negative value.
        /// </summary>
        public long CacheSizeLimit
        {
            get { return storage.StorageSizeLimit; }
            set { storage.StorageSizeLimit = value; }
        }

        internal ContentCache() {}

        /// <summary>
        /// Initializes the cache for storing asset files and other content.
        /// </summary>
        public void InitializeStorage()
        {
            if (storage.IsInitialized)
            {
                return;
            }

            ContentCacheStorage.IOStatus status = storage.Initialize();

            if (status != ContentCacheStorage.IOStatus.StatusOK)
            {
                Debug.LogFormat("ContentCache: Couldn't initialize content storage ({0}).", status);
            }
        }

        /// <summary>
        /// Determines whether the content file specified is stored in cache and the version matches.
        /// </summary>
        /// <returns><c>true</c> if the content is available in the cache and version matches; otherwise, <c>false</c>.</returns>
        public bool AssetIsAvailable(AssetFile assetFile)
        {
            if (assetFile == null)
            {
                throw new ArgumentNullException("assetFile");
            }

            // We check if the file is found in an externally associated folder first. These can never be evicted at runtime.
            if (AssetFileAvailableLocally(assetFile))
            {
                return true;
            }
            
            if (!storage.IsAvailable)
            {
                return false;
            }

            return storage.HasFileForAsset(assetFile.ID, assetFile.Version);
        }

        /// <summary>
        /// Adds the file referenced by the content file to the cache. This will cause checksum verification of the file.
        /// </summary>
        /// <returns><c>true</c> if the content file was added to cache; otherwise, <c>false</c>.</returns>
        /// <param name="assetFile">Content file.</param>
        /// <param name="filePath">File path.</param>
        /// <param name="verifyIntegrity">An optional parameter that can be set to true to cause file integrity check (by re-calculating checksums).</param>
        public bool AddAssetFile(AssetFile assetFile, string filePath, bool verifyIntegrity = false)
        {
            if (assetFile == null)
            {
                throw new ArgumentNullException("assetFile");
            }

            if (!storage.IsAvailable)
            {
                return false;
            }

            if (verifyIntegrity)
            {
                uint checksumToTest = CRC.ComputeFileCRC32(filePath);
                if (checksumToTest != assetFile.CRC)
                {
                    Debug.LogErrorFormat("The downloaded asset file {0} (version {1}) does not have a matching CRC ({2} != {3}).", assetFile.ID, assetFile.Version, checksumToTest, assetFile.CRC);
                    return false;
                }
            }

            storage.Commit(filePath, assetFile.ID, assetFile.Version);

            return true;
        }

        /// <summary>
        /// Adds the file referenced by the content file to the cache. This will cause checksum verification of the file.
        /// </summary>
        /// <returns><c>true</c> if the content file was added to cache; otherwise, <c>false</c>.</returns>
        /// <param name="assetFile">Content file.</param>
        /// <param name="fileData">File data.</param>
        /// <param name="verifyIntegrity">An optional parameter that can be set to true to cause file integrity check (by re-calculating checksums).</param>
        public bool AddAssetFile(AssetFile assetFile, byte[] fileData, bool verifyIntegrity = false)
        {
            if (assetFile == null)
            {
                throw new ArgumentNullException("assetFile");
            }

            if (!storage.IsAvailable)
            {
                return false;
            }

            if (verifyIntegrity)
            {
                uint checksumToTest = CRC.ComputeCRC32(fileData);
                if (checksumToTest != assetFile.CRC)
                {
                    Debug.LogErrorFormat("The downloaded asset file {0} (version {1}) does not have a matching CRC ({2} != {3}).", assetFile.ID, assetFile.Version, checksumToTest, assetFile.CRC);
                    return false;
                }
            }

            storage.Commit(fileData, assetFile.ID, assetFile.Version);

            return true;
        }

        /// <summary>
        /// Returns an absolute path to the asset file cache or the file location or null if the file is unavailable.
        /// </summary>
        public string GetAssetFile(AssetFile assetFile, bool updateUsedTime = false)
        {
            if (assetFile == null)
            {
                throw new ArgumentNullException("assetFile");
            }

            string path = null;

            // We'll check externally linked first as we never want to deal with evictions and so on in that case.
            if (AssetFileAvailableLocally(assetFile))
            {
                path = GetLocallyBundledAssetFilePath(assetFile);
            }

            if (storage.IsAvailable && storage.HasFileForAsset(assetFile.ID, assetFile.Version))
            {
                path = storage.GetFile(assetFile.ID, assetFile.Version, updateUsedTime);
            }

            return path;
        }

        public void EvictAssetFile(AssetFile assetFile)
        {
            if (assetFile == null)
            {
                throw new ArgumentNullException("assetFile");
            }

            // We can't evict a file that isn't cached.
            if (!storage.IsAvailable)
            {
                return;
            }

            storage.Evict(assetFile.ID);
        }

        /// <summary>
        /// Evicts the cache completely.
        /// </summary>
        public void Purge()
        {
            // We can't evict a file that isn't cached.
            if (!storage.IsAvailable)
            {
                return;
            }

            storage.Purge();
        }

        /// <summary>
        /// Persists the index of the cache to disk. It will only persist to disk if there are changes to commit.
        /// </summary>
        public void SaveIndex()
        {
            if (!storage.IsAvailable)
            {
                return;
            }

            storage.SavePersistentIndex();
        }

        /// <summary>
        /// Tests if the asset file is available externally already and returns true if it is. Such files typical can never be evicted.
        /// Externally available files are optional to bundle with the application and the caching system will consider this extra content as if they were already
        /// in the cache, thus causing no downloads to be issued. It is a way to bundle the application with a set of content files so that it works out of the box.
        /// </summary>
        private bool AssetFileAvailableLocally(AssetFile assetFile)
        {
            if (assetFile == null)
            {
                throw new ArgumentNullException("assetFile");
            }

            string locallyBundledFilePath = GetLocallyBundledAssetFilePath(assetFile);
            if (Application.platform == RuntimePlatform.Android && locallyBundledFilePath.StartsWith(AndroidJarPathPrefix))
            {
                return AndroidAssets.FileExists(locallyBundledFilePath);
            }

            return File.Exists(locallyBundledFilePath);
        }
        
        /// <summary>
        /// Returns an absolute path to the potential location of the asset file on local disk (it may not actually exist).
        /// </summary>
        private static string GetLocallyBundledAssetFilePath(AssetFile assetFile)
        {
            if (assetFile == null)
            {
                throw new ArgumentNullException("assetFile");
            }

            string externalFileFolder = Path.Combine(Application.streamingAssetsPath, BundledContentFileDirectory);
            string externalFileName = string.Format(BundledContentFileNameFormat, assetFile.ID, assetFile.Version);
            return Path.Combine(externalFileFolder, externalFileName);
        }
    }

    /// <summary>
    /// A set of utilities for asking other applications to play back, exit or whatever with startup parameters that may specify what to do.
    /// </summary>
    public static class ContentPlaybackRequest
    {
        /// <summary>
        /// A simple delegate that is used for playback requests that include the content.
        /// </summary>
        public delegate void ContentPlaybackRequestCallback(Content content);
        /// <summary>
        /// A simple delegate for requesting the application to exit any local content playback.
        /// </summary>
        public delegate void ContentExitRequestCallback();

        private static ContentPlaybackRequestCallback onContentPlaybackRequest;
        private static ContentExitRequestCallback onContentExitRequest;

        /// <summary>
        /// Occurs when a playback request is issued.
        /// </summary>
        public static event ContentPlaybackRequestCallback OnContentPlaybackRequest
        {
            add { onContentPlaybackRequest += value; }
            remove { onContentPlaybackRequest -= value; }
        }

        /// <summary>
        /// Occurs when an exit request is issued.
        /// </summary>
        public static event ContentExitRequestCallback OnContentExitRequest
        {
            add { onContentExitRequest += value; }
            remove { onContentExitRequest -= value; }
        }

        /// <summary>
        /// Utility function for issuing a playback request based on content ID.
        /// </summary>
        public static void IssueContentPlaybackRequest(int contentID, bool clearParametersFirst = true)
        {
            Content find = ContentApplication.ContentDatabase.GetContentByID(contentID);
            if (find != null)
            {
                IssueContentPlaybackRequest(find, clearParametersFirst);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("[ContentPlaybackRequest] Cannot find content with ID: {0}", contentID);
            }
        }

        /// <summary>
        /// Issues a playback request that indicates another application should start playback of this content, with the given context.
        /// </summary>
        public static void IssueContentPlaybackRequest(Content content, bool clearParametersFirst = true)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (onContentPlaybackRequest == null)
            {
                return;
            }

            // Set all outgoing startup parameters that is specific for this content.
            content.ApplyParameters(clearParametersFirst);

            // Test if indirectly instantiated in a learning path or larger context that we can add parameters for that too.
            ContentStartupParameters ctxOutgoing = ContentApplication.ContentStartupParameters;
            LibraryContent.Database.LearningPath path = content.Parent;
            if (path != null)
            {
                ctxOutgoing.AddStartupParameter(new GenericStartupParameter<int>("path", path.Number), true);

                Course course = path.Parent;
                if (course != null)
                {
                    ctxOutgoing.AddStartupParameter(new GenericStartupParameter<string>("course", course.SystemName.ToLower()), true);
                }
            }

            ContentPlaybackRequestCallback callback = onContentPlaybackRequest;
            if (callback != null)
            {
                callback(content);
            }
        }

        /// <summary>
        /// This issues a request to exit any local content playback.
        /// </summary>
        public static void IssueContentExitRequest()
        {
            ContentExitRequestCallback callback = onContentExitRequest;
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// A container of content outgoing and incoming startup parameters.
    /// </summary>
    public class ContentStartupParameters
    {
        private System.Collections.Generic.List<CommonStartupParameter> startupParameters = new System.Collections.Generic.List<CommonStartupParameter>();
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<CommonStartupParameter>> startupParametersLookup = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<CommonStartupParameter>>();

        /// <summary>
        /// Adds the startup parameter to startup parameter container.
        /// </summary>
        /// <param name="startupParameter">The startup parameter.</param>
        /// <param name="replaceExistingKey">If set to <c>true</c> this will remove all startup parameters with the same key before adding the given one. Otherwise they will coexist.</param>
        public void AddStartupParameter(CommonStartupParameter startupParameter, bool replaceExistingKey)
        {
            if (startupParameter == null)
            {
                throw new ArgumentNullException("startupParameter", "The startupParameter can't be null.");
            }

            if (replaceExistingKey)
            {
                ClearStartupParameters(startupParameter.Key);
            }

            startupParameters.Add(startupParameter);

            // Have the key map to this entry too. We will support multiple entries with the same key, since their distinction is done by type.
            System.Collections.Generic.List<CommonStartupParameter> list = null;
            if (!startupParametersLookup.TryGetValue(startupParameter.Key, out list))
            {
                list = new System.Collections.Generic.List<CommonStartupParameter>();
                startupParametersLookup.Add(startupParameter.Key, list);
            }

            // Always bind the key.
            list.Add(startupParameter);
        }

        /// <summary>
        /// Clears all startup parameters with the given key.
        /// </summary>
        /// <param name="key">Key.</param>
        public void ClearStartupParameters(string key)
        {
            System.Collections.Generic.List<CommonStartupParameter> list = null;
            if (startupParametersLookup.TryGetValue(key, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    startupParameters.Remove(list[i]);
                }

                startupParametersLookup.Remove(key);
            }
        }

        /// <summary>
        /// Clears all startup parameters.
        /// </summary>
        public void ClearAllStartupParameters()
        {
            startupParameters.Clear();
            startupParametersLookup.Clear();
        }

        public CommonStartupParameter[] GetAllStartupParameters()
        {
            return startupParameters.ToArray();
        }

        /// <summary>
        /// Gets startup parameters with the given key.
        /// </summary>
        /// <returns>The startup parameters with matching names.</returns>
        public CommonStartupParameter[] GetStartupParameters(string key)
        {
            CommonStartupParameter[] arr = null;

            System.Collections.Generic.List<CommonStartupParameter> list = null;
            if (startupParametersLookup.TryGetValue(key, out list))
            {
                arr = list.ToArray();
            }
            else
            {
                arr = new CommonStartupParameter[0];
            }

            return arr;
        }
    }

    /// <summary>
    /// Base generic startup parameter (wrapper around primitive types, and a few where's we're sure to be having similar representations in other languages).
    /// </summary>
    public class GenericStartupParameter<T> : CommonStartupParameter
    {
        private T value;

        public T Value { get { return value; } }

        public GenericStartupParameter(string key, T value) : base(key)
        {
            this.value = value;
        }

        public override object GetRawValue()
        {
            return value;
        }

        public override Type GetValueType()
        {
            return typeof(T);
        }
    }
}
