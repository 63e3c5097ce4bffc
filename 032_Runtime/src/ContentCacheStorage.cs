using System;
using System.Collections.Generic;
using System.IO;
using Utils;

namespace LibraryContent
{
    /// <summary>
    /// A relatively small cache database with Least Recently Used (LRU) behavior and a persisted index.
    /// 
    /// The index is looked up using an unique file ID and version to find a cache path (relative to root path, e.g. file path) to store
    /// the data to. The cache path is built using a hash of the file ID and the CRC of the data to ensure a fairly even spread and fast lookup when checking
    /// existance of certain file. This allows multiple versions of the same asset to be stored at a time and avoids a clash on writing to the same file.
    /// Files in storage that aren't indexed are considered redundant and are cleaned up by an integrity check when the cache is initialized or purged.
    /// 
    /// The index is loaded into memory at initialization and then persisted on request using a dirty bit to only persist changes.
    /// 
    /// Works as a single file cache (asset files aren't broken into multiple chunks).
    /// </summary>
    internal class ContentCacheStorage
    {
        /// <summary>
        /// Only StatusOK enables the public operations. Every other value makes them log an error
        /// and return.
        /// </summary>
        public enum IOStatus
        {
            StatusUnknown,
            StatusMissing,
            StatusNoReadAccess,
            StatusNoWriteAccess,
            StatusOK,
        }

        private static string IndexFile = "index.dat";

        private string storageLocation = "Cache/Content";
        /// <summary>
        /// 512 is cast to long first, so the product is computed in 64 bits: 536,870,912 / 2 =
        /// 268,435,456 bytes.
        /// </summary>
        private long storageSizeLimit = (long)512*1024*1024/2; // 256 MB
        private IOStatus status = IOStatus.StatusUnknown;
        private ContentCacheIndex index = null;

        private string CacheStoragePath
        {
            // This is resolved on every access. GetFullPath gives an absolute, normalized path so
            // that string comparisons against Directory.GetFiles results match.
            get { return Path.GetFullPath(Path.Combine(UnityEngine.Application.persistentDataPath, storageLocation)); }
        }

        private string IndexFilePath
        {
            get { return Path.Combine(CacheStoragePath, IndexFile); }
        }

        public IOStatus Status
        {
            get { return status; }
        }

        public bool IsInitialized
        {
            // Any status except StatusUnknown counts as initialized, including failure statuses.
            // Use IsAvailable before touching the index.
            get { return status != IOStatus.StatusUnknown; }
        }

        public bool IsAvailable
        {
            get { return status == IOStatus.StatusOK; }
        }

        public long StorageSizeLimit
        {
            get { return storageSizeLimit; }
            // Once the index exists, lowering the limit below the used size evicts LRU files
            // immediately. Before Initialize the value is only stored.
            set { storageSizeLimit = value; if (index != null) { EvictForStorageSize(value); } }
        }

        public ContentCacheStorage(string storageLocation)
        {
            this.storageLocation = storageLocation;
        }

        /// <summary>
        /// Tests validity of storage location (existance, read and write access).
        /// </summary>
        /// <returns>Returns a status of IOStatus with information about the validity.</returns>
        private IOStatus TestStorageLocationIO()
        {
            // Test existance.
            string storageDir = CacheStoragePath;
            if (!Directory.Exists(storageDir))
            {
                return IOStatus.StatusMissing;
            }

            // Attempt to write file.
            string testFilePath = Path.Combine(storageDir, "CACHE_IO_TEST");
            try
            {
                // An existing test file is overwritten. It is deleted again below after a
                // successful read.
                File.WriteAllText(testFilePath, "IO_TEST");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Cache: Exception testing IO write.");
                UnityEngine.Debug.LogException(e);
                return IOStatus.StatusNoWriteAccess;
            }

            // Attempt to read and remove file.
            try
            {
                string testFileContents = File.ReadAllText(testFilePath);
                File.Delete(testFilePath);
                // Content that reads back differently is treated as missing read access, the same
                // as a read exception.
                if (!string.Equals("IO_TEST", testFileContents))
                {
                    return IOStatus.StatusNoReadAccess;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Cache: Exception testing IO read.");
                UnityEngine.Debug.LogException(e);
                return IOStatus.StatusNoReadAccess;
            }

            return IOStatus.StatusOK;
        }

        /// <summary>
        /// Ensures quite a shallow integrity check of the data in storage cross referenced against the index (e.g. if there's files in storage that
        /// aren't in the index and files that aren't in storage that are (and can be) in index).
        /// </summary>
        private void FileIndexIntegrityCheck()
        {
            // Recursively collect all file paths in the cache directory.
            List<string> filesFoundInStorage = new List<string>(Directory.GetFiles(CacheStoragePath, "*", SearchOption.AllDirectories));

            // Remove the index file from the list.
            filesFoundInStorage.Remove(IndexFilePath);

            // Examine all indexed files and see if they are found in storage. If they are, check file size.
            List<ContentCacheIndex.IndexedFileInformation> redundantIndexedFiles = new List<ContentCacheIndex.IndexedFileInformation>();
            IEnumerable<ContentCacheIndex.IndexedFileInformation> indexedFiles = index.GetAllFiles();
            foreach (ContentCacheIndex.IndexedFileInformation indexedFile in indexedFiles)
            {
                string cachedFilePath = System.IO.Path.Combine(CacheStoragePath, indexedFile.CachePath);

                bool fileExistsInStorage = File.Exists(cachedFilePath);
                bool integrityCheckOk = false;

                if (fileExistsInStorage)
                {
                    // A file whose content changed on disk fails here. Its entry is dropped below,
                    // and its path stays in filesFoundInStorage, so the file itself is deleted
                    // too.
                    integrityCheckOk = CRC.ComputeFileCRC32(cachedFilePath) == indexedFile.Crc;
                }

                if (fileExistsInStorage && integrityCheckOk)
                {
                    // If everything is OK. Remove the path from the storage path list (which will become the files that want to delete).
                    filesFoundInStorage.Remove(cachedFilePath);
                }
                else
                {
                    UnityEngine.Debug.LogFormat("Cache: File integrity check failed {0}.", cachedFilePath);
                    // Otherwise we will ensure the entry is removed from the index.
                    redundantIndexedFiles.Add(indexedFile);
                }
            }

            // Remove any broken entries from the index.
            for (int i = 0; i < redundantIndexedFiles.Count; i++)
            {
                // Entries are removed after the loop so the index is not changed while GetAllFiles
                // is being enumerated.
                index.RemoveFile(redundantIndexedFiles[i]);
            }

            redundantIndexedFiles.Clear();

            // Remove any files that were found in storage that aren't in the index.
            for (int i = 0; i < filesFoundInStorage.Count; i++)
            {
                // Only files are deleted. The two-character subdirectories are left in place even
                // when they become empty.
                UnityEngine.Debug.LogFormat("Cache: Deleting file {0} because it's not indexed.", filesFoundInStorage[i]);
                try
                {
                    File.Delete(filesFoundInStorage[i]);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogErrorFormat("Cache: Couldn't delete file {0}.", filesFoundInStorage[i]);
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Evicts LRU cached files until the given byte size has been evicted.
        /// </summary>
        /// <returns>Returns the sum of the bytes that were evicted.</returns>
        private long EvictSizeInBytes(long evictSize)
        {
            List<string> pathsToEvict = new List<string>();
            long sumEvicted = 0;

            // Eviction order comes from SortFilesForEviction. Files are taken from the front until
            // enough bytes are gathered.
            IEnumerable<ContentCacheIndex.IndexedFileInformation> sortedIndexedFiles = ContentCacheIndex.SortFilesForEviction(index.GetAllFiles());
            foreach (ContentCacheIndex.IndexedFileInformation file in sortedIndexedFiles)
            {
                // Several index entries can share one CachePath, because the same fileID and CRC
                // under different versions map to one file. Each path is therefore counted and
                // sized only once.
                if (!pathsToEvict.Contains(file.CachePath))
                {
                    UnityEngine.Debug.LogFormat("Cache: Evicting file {0} of size {1} ({2}).", file.CachePath, file.FileSize, file.UsedTime);
                    pathsToEvict.Add(file.CachePath);
                    // For example, evictSize 10 MB with LRU files of 4, 4 and 4 MB evicts all
                    // three, which is 12 MB. The total may overshoot the requested size by up to
                    // one file.
                    sumEvicted += file.FileSize;
                }

                // This is checked after a file is added, so a non-positive evictSize would still
                // evict the first file. Both callers only pass positive values.
                if (sumEvicted >= evictSize)
                {
                    break;
                }
            }

            // Delete the files to evict.
            for (int i = 0; i < pathsToEvict.Count; i++)
            {
                string relativeFilePath = pathsToEvict[i];
                string fullFilePath = System.IO.Path.Combine(CacheStoragePath, relativeFilePath);
                try
                {
                    File.Delete(fullFilePath);
                }
                catch (Exception e)
                {
                    // Files deleted earlier in this loop have already been removed from the index.
                    // Files after this one keep their entries and files.
                    UnityEngine.Debug.LogErrorFormat("Cache: Error deleting {0}.", fullFilePath);
                    UnityEngine.Debug.LogException(e);

                    // Since we couldn't delete this file it can't have counted towards our evicted size.
                    return 0;
                }

                index.RemoveFile(relativeFilePath);
            }

            return sumEvicted;
        }

        /// <summary>
        /// Ensures that the cache storage doesn't exceed the given 'maxStorageSize' by evicting LRU entries.
        /// </summary>
        private void EvictForStorageSize(long maxStorageSize)
        {
            long usedStorageSize = index.UsedStorageSize();
            if (usedStorageSize > maxStorageSize)
            {
                EvictSizeInBytes(usedStorageSize - maxStorageSize);
            }
        }

        /// <summary>
        /// Prepares available space in the cache storage for a new file of size 'fileSize' by evicting LRU entries.
        /// </summary>
        /// <returns>Returns true if it was able to free up enough space for storing a new file of size 'fileSize'.</returns>
        private bool EnsureStorageSpaceForFile(long fileSize)
        {
            long usedStorageSize = index.UsedStorageSize();
            long freeStorageSize = storageSizeLimit - usedStorageSize;
            if (fileSize > freeStorageSize)
            {
                // For example, limit 256 MB, used 250 MB and a 10 MB file give free 6 MB, so 4 MB
                // must be evicted.
                long requiredEvictSize = fileSize - freeStorageSize;

                // This is true exactly when fileSize exceeds storageSizeLimit. For example, limit
                // 256, used 250, file 300 gives free 6 and required 294, which is more than 250.
                if (requiredEvictSize > usedStorageSize)
                {
                    // Impossible to make space for this file.
                    return false;
                }

                // The amount actually evicted is not checked. True is returned even if a delete
                // failure stopped eviction early.
                EvictSizeInBytes(requiredEvictSize);

                return true;
            }

            // There is already enough space to store the new file anyway.
            return true;
        }

        private static void CreateDirectoryForFile(string filePath)
        {
            string dir = Path.GetDirectoryName(filePath);

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// The same fileID and CRC always give the same path, as "xx/xxxx...", where the first two
        /// hex characters name a subdirectory. Versions with identical content therefore share one
        /// stored file.
        /// </summary>
        private static string CreateRelativeIndexedFilePath(int fileID, uint crc)
        {
            // NOTE: It's possible that fileID and crc are ok as is, but first will convert it to hex.
            string hexStr = HexUtils.BytesToHex(HashUtils.ComputeSHA1(string.Format("{0}-{1}", fileID, crc), System.Text.Encoding.UTF8));
            // We will also slice the first characters and use them as a sub-directory (so we won't have everything in one directory, which is a better practice).
            // Our storage location will be valid but maybe not maximally compatible in all OS's, let's keep it that way for now.
            return Path.Combine(hexStr.Substring(0, 2), hexStr);
        }

        public IOStatus Initialize()
        {
            status = TestStorageLocationIO();

            // Try create storage location.
            if (status == IOStatus.StatusMissing)
            {
                try
                {
                    Directory.CreateDirectory(CacheStoragePath);
                }
                catch(Exception e)
                {
                    // A failed directory creation is reported as StatusNoReadAccess. IsInitialized
                    // then becomes true while IsAvailable stays false.
                    status = IOStatus.StatusNoReadAccess;
                    UnityEngine.Debug.LogErrorFormat("Cache: Exception creating cache directory {0}.", CacheStoragePath);
                    UnityEngine.Debug.LogException(e);
                    return status;
                }

                // Try again.
                status = TestStorageLocationIO();
            }

            if (IsAvailable)
            {
                index = new ContentCacheIndex();

                // Try loading the index if avaialble.
                if (File.Exists(IndexFilePath))
                {
                    byte[] indexData = null;
                    try
                    {
                        indexData = File.ReadAllBytes(IndexFilePath);
                    } catch (Exception e)
                    {
                        UnityEngine.Debug.LogErrorFormat("Cache: Couldn't read index file {0}.", IndexFilePath);
                        UnityEngine.Debug.LogException(e);
                    }

                    // If the read failed, indexData is still null and is passed on as it is.
                    if (!index.LoadFromData(indexData))
                    {
                        // The index was broken for some reason, persist the (empty) index.
                        index.HasBeenModified = true;
                        // This works because status is already OK at this point.
                        // SavePersistentIndex returns early otherwise.
                        SavePersistentIndex();
                    }
                }

                // Verify integrity of the index and the data stored.
                FileIndexIntegrityCheck();
            }

            return status;
        }

        /// <summary>
        /// Persists the index to disk.
        /// </summary>
        public void SavePersistentIndex()
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return;
            }
            // Saving is skipped unless something marked the index as modified.
            if (!index.HasBeenModified)
            {
                UnityEngine.Debug.Log("Cache: The index had not been modified, so no need to re-save it.");
                return;
            }

            try
            {
                byte[] indexData = index.Serialize();

                File.WriteAllBytes(IndexFilePath, indexData);
                // The dirty bit is cleared only after a successful write, so a failed save is
                // retried on the next call.
                index.HasBeenModified = false;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Cache: Couldn't write index file {0}.", IndexFilePath);
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// Checks if the cache has a file for the given asset ID. The version of the file isn't looked at (use other method with version argument to look for certain version).
        /// </summary>
        public bool HasFileForAsset(int fileID)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return false;
            }

            return index.Contains(fileID);
        }

        /// <summary>
        /// Checks if the cache has a file for the given asset ID with the exact same version argument.
        /// </summary>
        public bool HasFileForAsset(int fileID, int version)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return false;
            }

            return index.Contains(fileID, version);
        }

        /// <summary>
        /// Commits asset file by copying the contents at the file located at given path. The path will be indexed and persisted to disk.
        /// </summary>
        /// <param name="originalFilePath">The path where the newly downloaded asset file is stored.</param>
        /// <param name="fileID">The file ID of the asset file.</param>
        /// <param name="version">The version of the asset file.</param>
        public void Commit(string originalFilePath, int fileID, int version)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return;
            }

            if (!File.Exists(originalFilePath))
            {
                UnityEngine.Debug.LogErrorFormat("Cache: Commit asset file doesn't exist: {0}", originalFilePath);
                return;
            }
            
            // Early out if this file and version is already indexed.
            // Its (unlikely) possible though that the same version of a content file could get two different file IDs and vice versa. The current states remains so that
            // we index per file and version, to store files bound by information beyond the file should be dealt with outside (by keeping files with different version numbers
            // as is per specification or perhaps the server can give us a separate file ID for it).
            if (index.Contains(fileID, version))
            {
                UnityEngine.Debug.LogFormat("Cache: Commit asset file already in cache {0}.", fileID);
                return;
            }

            string normalizedCachePath = string.Empty;

            try
            {
                uint newFileCRC = CRC.ComputeFileCRC32(originalFilePath);

                // Test if the CRC is already present in the index. If it is, no need to make yet another copy in the storage.
                bool crcFoundInIndex = index.Contains(fileID, newFileCRC);

                // The size is taken from the source file and is recorded in the index even when an
                // existing copy is reused.
                long fileSize = (new FileInfo(originalFilePath)).Length;

                // The path is computed even when the CRC is already indexed. The new entry then
                // points at the existing copy instead of a new one.
                normalizedCachePath = CreateRelativeIndexedFilePath(fileID, newFileCRC);

                if (!crcFoundInIndex)
                {
                    // Ensure enough space for this file.
                    if (!EnsureStorageSpaceForFile(fileSize))
                    {
                        UnityEngine.Debug.LogErrorFormat("Cache: Couldn't ensure storage space for asset file {0}.", fileID);
                        return;
                    }

                    // File.Copy does not overwrite here, so an existing file at this path throws.
                    // The exception is caught below, and nothing is indexed.
                    string copyPath = System.IO.Path.Combine(CacheStoragePath, normalizedCachePath);

                    // Create target directories if needed.
                    CreateDirectoryForFile(copyPath);

                    // Copy file.
                    File.Copy(originalFilePath, copyPath);
                }

                // This is reached only after the copy succeeded or was not needed. Any exception
                // above skips it and leaves the index unchanged.
                index.AddFile(fileID, normalizedCachePath, fileSize, version, newFileCRC, DateTime.UtcNow);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Cache: Commit couldn't complete asset file {0}.", fileID);
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// Commits asset file by copying the data buffer.
        /// </summary>
        /// <param name="data">The data of the downloaded asset file.</param>
        /// <param name="fileID">The file ID of the asset file.</param>
        /// <param name="version">The version of the asset file.</param>
        public void Commit(byte[] data, int fileID, int version)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return;
            }

            // Early out if this file and version is already indexed.
            // Its (unlikely) possible though that the same version of a content file could get two different file IDs and vice versa. The current states remains so that
            // we index per file and version, to store files bound by information beyond the file should be dealt with outside (by keeping files with different version numbers
            // as is per specification or perhaps the server can give us a separate file ID for it).
            if (index.Contains(fileID, version))
            {
                UnityEngine.Debug.LogFormat("Cache: Commit file already in cache {0}.", fileID);
                return;
            }

            try
            {
                // A null data array throws here, and the catch below logs it as a failed commit.
                long fileSize = data.Length;

                uint newFileCRC = CRC.ComputeCRC32(data);

                // Test if the CRC is already present in the index. If it is, no need to make yet another copy in the storage.
                bool crcFoundInIndex = index.Contains(fileID, newFileCRC);

                string normalizedCachePath = CreateRelativeIndexedFilePath(fileID, newFileCRC);

                if (!crcFoundInIndex)
                {
                    // Ensure enough space for this file.
                    if (!EnsureStorageSpaceForFile(fileSize))
                    {
                        UnityEngine.Debug.LogErrorFormat("Cache: Couldn't ensure storage space for asset file {0}.", fileID);
                        return;
                    }

                    // Unlike the path overload, WriteAllBytes overwrites an existing file at this
                    // path.
                    string filePath = System.IO.Path.Combine(CacheStoragePath, normalizedCachePath);

                    // Create target directories if needed.
                    CreateDirectoryForFile(filePath);

                    // Write file to disk.
                    File.WriteAllBytes(filePath, data);
                }

                // Indexed only after the write succeeded. The current UTC time becomes the entry's
                // initial used time.
                index.AddFile(fileID, normalizedCachePath, fileSize, version, newFileCRC, DateTime.UtcNow);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Cache: Commit couldn't complete asset file {0}.", fileID);
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// Evicts the file with the given asset ID. Any version of the file will be evicted. The file will reduce storage size.
        /// </summary>
        public void Evict(int fileID)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return;
            }

            if (!index.Contains(fileID))
            {
                UnityEngine.Debug.LogErrorFormat("Cache: Asset file not in index {0}.", fileID);
                return;
            }

            string cacheStorage = CacheStoragePath;
            IEnumerable<ContentCacheIndex.IndexedFileInformation> evictFileInfos = index.GetFiles(fileID);
            if (evictFileInfos != null)
            {
                // The entries are copied into a list first because RemoveFile changes the index
                // during the loop.
                foreach (ContentCacheIndex.IndexedFileInformation evictFile in new List<ContentCacheIndex.IndexedFileInformation>(evictFileInfos))
                {
                    try
                    {
                        File.Delete(Path.Combine(cacheStorage, evictFile.CachePath));
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogErrorFormat("Cache: Error evicting asset file {0}.", fileID);
                        UnityEngine.Debug.LogException(e);
                    }

                    // The entry is removed even if the delete failed. The leftover file is then
                    // unindexed and is deleted by the next integrity check.
                    index.RemoveFile(evictFile);
                }
            }
        }

        /// <summary>
        /// Evicts the file with the given asset ID and version. The file will reduce storage size.
        /// </summary>
        public void Evict(int fileID, int version)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return;
            }

            if (!index.Contains(fileID, version))
            {
                UnityEngine.Debug.LogErrorFormat("Cache: Asset file not in index {0}.", fileID);
                return;
            }

            // Contains has just confirmed this fileID and version, so an entry is expected here.
            ContentCacheIndex.IndexedFileInformation evictFileInfo = index.GetFile(fileID, version);
            try
            {
                File.Delete(Path.Combine(CacheStoragePath, evictFileInfo.CachePath));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Cache: Error evicting asset file {0}.", fileID);
                UnityEngine.Debug.LogException(e);
            }

            // As in the other overload, the entry is dropped whether or not the delete succeeded.
            index.RemoveFile(evictFileInfo.CachePath);
        }

        /// <summary>
        /// Evicts all files from the cache no matter what.
        /// </summary>
        public void Purge()
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return;
            }

            // The cleared index is not written here. The empty index only reaches disk when
            // SavePersistentIndex is called.
            index.Clear();
            // This will clean up all paths that don't have a reference in the index, which should now be all paths since we cleared the index.
            FileIndexIntegrityCheck();
        }

        /// <summary>
        /// Returns a string to the file path for the latest version of a cached file with the given asset ID.
        /// </summary>
        public string GetFile(int fileID, bool updateUsedTime = false)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return null;
            }

            string path = null;
            ContentCacheIndex.IndexedFileInformation indexedInformation = index.GetLatestVersionFile(fileID);
            if (indexedInformation != null)
            {
                path = System.IO.Path.Combine(CacheStoragePath, indexedInformation.CachePath);

                // UsedTime is refreshed only when the caller asks for it. Plain lookups leave it
                // unchanged.
                if (updateUsedTime)
                {
                    indexedInformation.UsedTime = DateTime.UtcNow;
                }
            }

            return path;
        }

        /// <summary>
        /// Returns a string to the file path for the given version of a cached file with the given asset ID.
        /// </summary>
        public string GetFile(int fileID, int version, bool updateUsedTime = false)
        {
            if (!IsAvailable)
            {
                UnityEngine.Debug.LogError("Cache: Not available.");
                return null;
            }

            ContentCacheIndex.IndexedFileInformation indexedInformation = index.GetFile(fileID, version);
            if (indexedInformation == null)
            {
                return null;
            }
            // Same rule as the other overload: the used time changes only on request.
            if (updateUsedTime)
            {
                indexedInformation.UsedTime = DateTime.UtcNow;
            }

            return System.IO.Path.Combine(CacheStoragePath, indexedInformation.CachePath);
        }
    }
}
