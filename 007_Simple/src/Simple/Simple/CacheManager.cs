using System;
using System.IO;
using System.Collections.Generic;
using Utils;
using Utils.IO;

namespace BackendAPI.Simple
{
	/// <summary>
	/// A simple cache manager which can be used to store files and bytes of data and automatically
	/// clear up cached information to free up space.
	/// </summary>
	internal sealed class CacheManager
	{
		/// <summary>
		/// The property file is placed in cacheDirectoryPath next to the files folder, not inside
		/// it, which keeps it out of the file scan and eviction.
		/// </summary>
		private const string PropertyStorageFileName = "backend.cache";
		private const string FilesCacheFolderName = "backend";
		
		// Bytes per minute is used to have leeway in the cache score between big and small files,
		// if we base the score purely on time the smaller files would always end up deleted first
		// even when there might not be as much need to delete larger files and freeup storage.
		// Using a high value means that larger files take priority over small files when it comes to
		// deletion since low score is considered more expendable than a high score
		private const long BytesPerMinuteScore = 1048576L; // 1MB/m
		
		private string cacheDirectoryPath;
		private LocalFileStorage propertyStorage;
		private string fileCacheRoot;

		// The minimum space reserved, this is the lowest amount of space
		// that will always be free for other uses when we are inserting new files in the cache
		private long usedSpace;
		private long maximumSpace;
		/// <summary>
		/// The margin MakeSureFreeSpace tries to keep between usedSpace and maximumSpace.
		/// </summary>
		private long reservedSpace;
		
		// The files ordered by score, where index 0 is lowest score
		private FileInfo[] cachedFileInfos;

		/// <summary>
		/// The amount of space this cache manager is using.
		/// </summary>
		internal long UsedSpace => this.usedSpace;
		/// <summary>
		/// The maximum amount of space this cache manager should use.
		/// </summary>
		internal long MaximumSpace => this.maximumSpace;
		/// <summary>
		/// The amount of space that will be left free when inserting new elements.
		/// </summary>
		internal long ReservedSpace => this.reservedSpace;
		/// <summary>
		/// The amount of space left free until the maximum space is reached.
		/// </summary>
		internal long AvailableSpace => this.MaximumSpace - this.UsedSpace;
		
		/// <summary>
		/// Constructs a new cache manager.
		/// </summary>
		/// <param name="path">The target path to the cache folder.</param>
		/// <param name="maximumSpace">The maximum amount of space this cache manager can use.</param>
		/// <param name="reservedSpace">The amount of space that will be left free when inserting new elements.</param>
		[CLSCompliant(false)]
		internal CacheManager(string path, long maximumSpace, long reservedSpace)
		{
			// Zero is accepted for both sizes. reservedSpace is not compared with maximumSpace.
			if (path == null) throw new ArgumentNullException(nameof(path));
			if (maximumSpace < 0L) throw new ArgumentOutOfRangeException(nameof(maximumSpace));
			if (reservedSpace < 0L) throw new ArgumentOutOfRangeException(nameof(reservedSpace));
			
			this.cacheDirectoryPath = path;
			this.maximumSpace = maximumSpace;
			this.reservedSpace = reservedSpace;

			// Initialize runs the first evaluation, so cachedFileInfos is non-null once
			// construction finishes.
			this.Initialize();
		}
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private void Initialize()
		{
			// propertyStorage must exist before EvaluateUsedSpace, which reads its TotalSize.
			string propertyFileName = Path.Combine(this.cacheDirectoryPath, PropertyStorageFileName);
			this.propertyStorage = new LocalFileStorage(propertyFileName);

			// fileCacheRoot must be assigned before EvaluateUsedSpace, since every relative path,
			// including the null path used by the scan, resolves against it.
			this.fileCacheRoot = Path.Combine(this.cacheDirectoryPath, FilesCacheFolderName);
			if (!Directory.Exists(this.fileCacheRoot))
			{
				Directory.CreateDirectory(this.fileCacheRoot);
			}
			
			this.EvaluateUsedSpace();
		}
		
		/// <summary>
		/// Creates the parent directory of a given file if it doesn't exist.
		/// </summary>
		/// <param name="path">The file path.</param>
		private void CreateParentDirectory(string path)
		{
			string directoryPath = Path.GetDirectoryName(path);
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}
		}
		/// <summary>
		/// Gets the cache score for a single cache file.
		/// </summary>
		/// <param name="fileInfo">The information for the file.</param>
		/// <returns>A numeric score for the file in which the highest is less expendable and the lowest is the most expendable.</returns>
		private int GetCacheFileScore(FileInfo fileInfo)
		{
			// The score is effectively a combination between the last time this file was added
			// on the cache or accessed (write time) and the file size, each point in the score means
			// one minute relative to utc now for the last write time, while for sizes each 1MB is one point.
			// The advantage of creating a score this way instead of say purely using date is that this way
			// if two files are const and only one needs to be written all other files that should have the same date
			// are pushed forward as well preventing identical timestamps, also bigger files take precedence
			// over small files.
			int minutes = (int)((fileInfo.LastWriteTimeUtc - DateTime.UtcNow).TotalMinutes);
			// Integer division: a file under 1MB adds 0 points and a 5.9MB file adds 5. The
			// minutes are negative for past writes and are truncated toward zero. A file written
			// 90 minutes ago with 5MB scores -90 + 5 = -85, while one written 10 minutes ago with
			// 500KB scores -10, so the older file is deleted first. A 10MB file written 3 minutes
			// ago scores 7 and outlives a 500KB file written 1 minute ago, which scores -1.
			int size = (int)(fileInfo.Length / BytesPerMinuteScore);
			return minutes + size;
		}
		/// <summary>
		/// Compare two cache file informations by their score.
		/// </summary>
		/// <param name="x">First file.</param>
		/// <param name="y">Second file.</param>
		/// <returns>
		///	A value lesser or equal to 0 if the cache score of <paramref name="y"/> is greater or equal than the value
		///	of <paramref name="x"/>, otherwise a value greater than 0.
		///	The more less expendable the <paramref name="x"/> file is than the <paramref name="y"/> file,
		///	the higher the return value will be, causing it to be placed after the <paramref name="y"/> on a sorted collection.
		/// </returns>
		private int CompareCacheFileInfo(FileInfo x, FileInfo y)
		{
			int xScore = this.GetCacheFileScore(x);
			int yScore = this.GetCacheFileScore(y);
			// Ascending order, so a sorted list has the lowest score, the first to be deleted, at
			// index 0.
			return xScore.CompareTo(yScore);
		}

		/// <summary>
		/// Checks whether the cache contains or not a value assigned to a key.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <returns><b>true</b> if the property exists, otherwise <b>false</b>.</returns>
		internal bool HasProperty(string key)
		{
			return this.propertyStorage.ContainsKey(key);
		}
		/// <summary>
		/// Gets an integer property.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <param name="defaultValue">The default value to return if the property does not exist.</param>
		/// <returns>
		///		The value assigned to the key or <paramref name="defaultValue"/>
		/// if the value does not exist or is not of the specific property type.
		/// </returns>
		[CLSCompliant(false)]
		internal int GetPropertyInt(string key, int defaultValue = 0)
		{
			return !this.propertyStorage.TryGetData(key, out int value) ? defaultValue : value;
		}
		/// <summary>
		/// Gets a float property.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <param name="defaultValue">The default value to return if the property does not exist.</param>
		/// <returns>
		///		The value assigned to the key or <paramref name="defaultValue"/>
		/// if the value does not exist or is not of the specific property type.
		/// </returns>
		[CLSCompliant(false)]
		internal float GetPropertyFloat(string key, float defaultValue = 0f)
		{
			return !this.propertyStorage.TryGetData(key, out float value) ? defaultValue : value;
		}
		/// <summary>
		/// Gets a data property.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <returns>The value assigned to the key or <b>null</b>
		/// if the value does not exist or is not of the specific property type.</returns>
		[CLSCompliant(false)]
		internal byte[] GetPropertyBytes(string key)
		{
			return this.propertyStorage.TryGetByteData(key, out byte[] value) ? value : null;
		}
		/// <summary>
		/// Gets a string property.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <param name="defaultValue">The default value to return if the property does not exist.</param>
		/// <returns>
		///		The value assigned to the key or <paramref name="defaultValue"/>
		/// if the value does not exist or is not of the specific property type.
		/// </returns>
		[CLSCompliant(false)]
		internal string GetPropertyString(string key, string defaultValue = null)
		{
			return !this.propertyStorage.TryGetStringData(key, out string value) ? defaultValue : value;
		}
		/// <summary>
		/// Gets a property.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <param name="defaultValue">The default value to return if the property does not exist.</param>
		/// <returns>
		///		The value assigned to the key or <paramref name="defaultValue"/>
		/// if the value does not exist or is not of the specific property type.
		/// </returns>
		[CLSCompliant(false)]
		internal T GetProperty<T>(string key, T defaultValue = default)
		{
			return !this.propertyStorage.TryGetData(key, out T value) ? defaultValue : value;
		}
		/// <summary>
		/// Sets an integer property.
		/// </summary>
		/// <remarks>
		/// In order to commit all changes, <see cref="SavePropertyChanges"/> should be called.
		/// </remarks>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to assign.</param>
		[CLSCompliant(false)]
		internal void SetProperty(string key, int value)
		{
			// Integer and float values are always stored with secure set to false. Only the byte,
			// string and generic overloads let the caller choose.
			this.propertyStorage.SetData(key, false, value);
		}
		/// <summary>
		/// Sets a float property.
		/// </summary>
		/// <remarks>
		/// In order to commit all changes, <see cref="SavePropertyChanges"/> should be called.
		/// </remarks>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to assign.</param>
		[CLSCompliant(false)]
		internal void SetProperty(string key, float value)
		{
			this.propertyStorage.SetData(key, false, value);
		}
		/// <summary>
		/// Sets a data property.
		/// </summary>
		/// <remarks>
		/// In order to commit all changes, <see cref="SavePropertyChanges"/> should be called.
		/// </remarks>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to assign.</param>
		[CLSCompliant(false)]
		internal void SetProperty(string key, bool secure, byte[] data)
		{
			this.propertyStorage.SetByteData(key, secure, data);
		}
		/// <summary>
		/// Sets a data property.
		/// </summary>
		/// <remarks>
		/// In order to commit all changes, <see cref="SavePropertyChanges"/> should be called.
		/// </remarks>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to assign.</param>
		[CLSCompliant(false)]
		internal void SetProperty(string key, bool secure, byte[] data, int offset, int count)
		{
			this.propertyStorage.SetByteData(key, secure, data, offset, count);
		}
		/// <summary>
		/// Sets a string property.
		/// </summary>
		/// <remarks>
		/// In order to commit all changes, <see cref="SavePropertyChanges"/> should be called.
		/// </remarks>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to assign.</param>
		[CLSCompliant(false)]
		internal void SetProperty(string key, bool secure, string text)
		{
			this.propertyStorage.SetStringData(key, secure, text);
		}
		/// <summary>
		/// Sets a data property.
		/// </summary>
		/// <remarks>
		/// In order to commit all changes, <see cref="SavePropertyChanges"/> should be called.
		/// </remarks>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to assign.</param>
		[CLSCompliant(false)]
		internal void SetProperty<T>(string key, bool secure, T value)
		{
			this.propertyStorage.SetData(key, secure, value);
		}
		/// <summary>
		/// Saves any pending property changes.
		/// </summary>
		[CLSCompliant(false)]
		internal void SavePropertyChanges()
		{
			// usedSpace is not updated here. It picks up the property storage TotalSize at the
			// next EvaluateUsedSpace.
			this.propertyStorage.Save();
		}
		
		/// <summary>
		/// Creates a directory on the cache folder.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		[CLSCompliant(false)]
		internal DirectoryInfo CreateDirectory(string path)
		{
			string fullPath = this.GetFullFilePath(path);
			if (!Directory.Exists(fullPath))
			{
				return Directory.CreateDirectory(fullPath);
			}
			return new DirectoryInfo(fullPath);
		}
		/// <summary>
		/// Gets the information about a directory.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>The directory information for <paramref name="path"/>.</returns>
		[CLSCompliant(false)]
		internal DirectoryInfo GetDirectoryInfo(string path)
		{
			return new DirectoryInfo(this.GetFullFilePath(path));
		}
		/// <summary>
		/// Checks if a directory exists.
		/// </summary>
		/// <param name="path">The directory path.</param>
		/// <returns><b>true</b> if the directory exists, otherwise <b>false</b>.</returns>
		[CLSCompliant(false)]
		internal bool DirectoryExists(string path)
		{
			string fullPath = this.GetFullFilePath(path);
			return Directory.Exists(fullPath);
		}
		/// <summary>
		/// Gets all the directories in a path.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>An array with all the directories in the given path.</returns>
		[CLSCompliant(false)]
		internal DirectoryInfo[] GetDirectories(string path)
		{
			DirectoryInfo directory = this.GetDirectoryInfo(path);
			if (directory.Exists)
			{
				return directory.GetDirectories();
			}
			// A missing directory yields an empty array rather than an exception. The
			// GetDirectories and GetFiles overloads below follow the same rule.
			return new DirectoryInfo[0];
		}
		/// <summary>
		/// Gets all the directories in a path.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>An array with all the directories in the given path.</returns>
		[CLSCompliant(false)]
		internal DirectoryInfo[] GetDirectories(string path, string searchPattern)
		{
			DirectoryInfo directory = this.GetDirectoryInfo(path);
			if (directory.Exists)
			{
				return directory.GetDirectories(searchPattern);
			}
			return new DirectoryInfo[0];
		}
		/// <summary>
		/// Gets all the directories in a path.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>An array with all the directories in the given path.</returns>
		[CLSCompliant(false)]
		internal DirectoryInfo[] GetDirectories(string path, string searchPattern, SearchOption option)
		{
			DirectoryInfo directory = this.GetDirectoryInfo(path);
			if (directory.Exists)
			{
				return directory.GetDirectories(searchPattern, option);
			}
			return new DirectoryInfo[0];
		}
		/// <summary>
		/// Gets all the files in a path.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>An array with all the files in the given path.</returns>
		[CLSCompliant(false)]
		internal FileInfo[] GetFiles(string path)
		{
			DirectoryInfo directory = this.GetDirectoryInfo(path);
			if (directory.Exists)
			{
				return directory.GetFiles();
			}
			return new FileInfo[0];
		}
		/// <summary>
		/// Gets all the files in a path.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>An array with all the files in the given path.</returns>
		[CLSCompliant(false)]
		internal FileInfo[] GetFiles(string path, string searchPattern)
		{
			DirectoryInfo directory = this.GetDirectoryInfo(path);
			if (directory.Exists)
			{
				return directory.GetFiles(searchPattern);
			}
			return new FileInfo[0];
		}
		/// <summary>
		/// Gets all the files in a path.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>An array with all the files in the given path.</returns>
		[CLSCompliant(false)]
		internal FileInfo[] GetFiles(string path, string searchPattern, SearchOption option)
		{
			DirectoryInfo directory = this.GetDirectoryInfo(path);
			if (directory.Exists)
			{
				return directory.GetFiles(searchPattern, option);
			}
			return new FileInfo[0];
		}
		
		/// <summary>
		/// Deletes a directory.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <param name="recursive">Whether the directory should be deleted recrusevely.</param>
		[CLSCompliant(false)]
		internal void DeleteDirectory(string path, bool recursive)
		{
			string fullPath = this.GetFullFilePath(path);
			Directory.Delete(fullPath, recursive);
			// A non-recursive Directory.Delete throws on a non-empty directory. A successful
			// non-recursive delete therefore removed no files, and the used size stays the same.
			if (recursive)
			{
				this.EvaluateUsedSpace();
			}
		}
		/// <summary>
		/// Gets the real representation path of a file in the cache.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>
		/// The representation path of <paramref name="path"/> or the cache directory path
		/// if <paramref name="path"/> is null or empty.
		/// </returns>
		[CLSCompliant(false)]
		internal string GetFullFilePath(string filePath)
		{
			// A null or empty path maps to the files root itself, which the directory and file
			// listing methods rely on.
			return string.IsNullOrEmpty(filePath) ? this.fileCacheRoot : Path.Combine(this.fileCacheRoot, filePath);
		}
		/// <summary>
		/// Gets the file information of a given file in the cache.
		/// </summary>
		/// <param name="path">The directory path relatively to the cache directory.</param>
		/// <returns>The file information.</returns>
		[CLSCompliant(false)]
		internal FileInfo GetFileInfo(string filePath)
		{
			// Path.Combine is used directly here, so a null filePath throws instead of falling
			// back to the root as GetFullFilePath does.
			return new FileInfo(Path.Combine(this.fileCacheRoot, filePath));
		}

		/// <summary>
		/// Checks whether a file exists in the cache.
		/// </summary>
		/// <param name="filePath">The file path relatively to the cache directory.</param>
		/// <returns><b>true</b> if the directory exists, otherwise <b>false</b>.</returns>
		[CLSCompliant(false)]
		internal bool FileExists(string filePath)
		{
			return File.Exists(this.GetFullFilePath(filePath));
		}
		/// <summary>
		/// Gets the CRC32 checksum of a file.
		/// </summary>
		/// <param name="filePath">The file path relatively to the cache directory.</param>
		/// <returns>The file CRC32 checksum.</returns>
		[CLSCompliant(false)]
		internal uint GetFileCRC32(string filePath)
		{
			return CRC.ComputeFileCRC32(this.GetFullFilePath(filePath));
		}
		/// <summary>
		/// Gets the last modification time of a file.
		/// </summary>
		/// <param name="filePath">The file path relatively to the cache directory.</param>
		/// <returns>
		///		The date time of the last modification on the file in UTC time
		/// or <see cref="DateTime.MinValue"/> if the file does not exist.
		/// </returns>
		[CLSCompliant(false)]
		internal DateTime GetFileLastModification(string filePath)
		{
			FileInfo fileInfo = this.GetFileInfo(filePath);
			// Callers can compare against DateTime.MinValue to detect a missing file without a
			// separate existence check.
			return fileInfo.Exists ? fileInfo.LastWriteTimeUtc : DateTime.MinValue;
		}
		/// <summary>
		/// Copies a file from the persistent data folder to a new file.
		/// </summary>
		/// <param name="sourceFile">The source file path relatively to the cache directory.</param>
		/// <param name="destFile">The destination file path relatively to the persistent data cache directory.</param>
		/// <param name="overwrite">Whether the destination file should be overwritten if it already exists</param>
		[CLSCompliant(false)]
		internal void CopyFile(string sourceFile, string destFile, bool overwrite)
		{
			string sourcePath = this.GetFullFilePath(sourceFile);
			string destPath = this.GetFullFilePath(destFile);
			// Neither eviction nor re-evaluation runs here. The copied bytes are not in usedSpace
			// until the next EvaluateUsedSpace, which every create, write, file delete and
			// recursive directory delete triggers.
			File.Copy(sourcePath, destPath, overwrite);
		}
		/// <summary>
		/// Moves a file from the persistent data folder to a new file.
		/// </summary>
		/// <param name="sourceFile">The source file path relatively to the cache directory.</param>
		/// <param name="destFile">The destination file path relatively to the persistent data cache directory.</param>
		[CLSCompliant(false)]
		internal void MoveFile(string sourceFile, string destFile)
		{
			string sourcePath = this.GetFullFilePath(sourceFile);
			string destPath = this.GetFullFilePath(destFile);
			// Moving within the cache root leaves the total size unchanged. cachedFileInfos keeps
			// the old path until the next evaluation.
			File.Move(sourcePath, destPath);
		}
		/// <summary>
		/// Deletes a file from the persistent cache data.
		/// </summary>
		/// <param name="filePath">The file path relatively to the cache directory.</param>
		[CLSCompliant(false)]
		internal void DeleteFile(string filePath)
		{
			File.Delete(this.GetFullFilePath(filePath));
			// File.Delete does not throw for a missing file, and the whole tree is rescanned after
			// every single delete.
			this.EvaluateUsedSpace();
		}
		/// <summary>
		/// Creates a new file.
		/// </summary>
		/// <param name="filePath">The file path relatively to the cache directory.</param>
		/// <returns>A file stream for writing.</returns>
		[CLSCompliant(false)]
		internal Stream CreateFile(string filePath)
		{
			string fullPath = this.GetFullFilePath(filePath);
			this.CreateParentDirectory(fullPath);
			// Passing 0 only restores the reserved margin for what is already stored. The bytes
			// written through the returned stream are not counted until a later evaluation.
			this.MakeSureFreeSpace(0);
			return File.Create(fullPath);
		}
		/// <summary>
		/// Opens an existing file on the <see cref="PersistentDataCache"/> for reading.
		/// </summary>
		/// <param name="filePath">The file path relatively to the cache directory.</param>
		/// <returns>A file stream for reading.</returns>
		[CLSCompliant(false)]
		internal Stream OpenFileRead(string filePath)
		{
			string fullPath = this.GetFullFilePath(filePath);
			return File.OpenRead(fullPath);
		}
		/// <summary>
		/// Opens an existing file on the <see cref="PersistentDataCache"/> for writing.
		/// </summary>
		/// <param name="filePath">The file path relatively to the cache directory.</param>
		/// <returns>A file stream for writing.</returns>
		[CLSCompliant(false)]
		internal Stream OpenFileWrite(string filePath)
		{
			string fullPath = this.GetFullFilePath(filePath);
			this.CreateParentDirectory(fullPath);
			// Same as CreateFile: only the current contents are evaluated, not the data about to
			// be written.
			this.MakeSureFreeSpace(0);
			return File.OpenWrite(fullPath);
		}

		/// <summary>
		/// Updates the used space in the cache by reevaluating all existing entries.
		/// </summary>
		internal void EvaluateUsedSpace()
		{
			// The count starts from the property storage size, so properties count against
			// maximumSpace. The property file sits outside fileCacheRoot, so it is never listed
			// below and never deleted by MakeSureFreeSpace.
			this.usedSpace = this.propertyStorage.TotalSize;

			// A null path resolves to fileCacheRoot through GetFullFilePath. Every file under it,
			// in all subdirectories, is counted and becomes a deletion candidate.
			FileInfo[] files = this.GetFiles(null, "*", SearchOption.AllDirectories);
			for (int i = 0; i < files.Length; i++)
			{
				this.usedSpace += files[i].Length;
			}

			// Evaluate cache order by priority
			var fileInfos = new List<FileInfo>(files);
			// List.Sort is not stable, so files with equal scores can come out in any order
			// relative to each other.
			fileInfos.Sort((x, y) => this.CompareCacheFileInfo(x, y));
			this.cachedFileInfos = fileInfos.ToArray();
		}
		/// <summary>
		/// Ensures that a specific amount of space is made available by releasing unused data from the cache.
		/// </summary>
		/// <remarks>
		/// In the vast majority of cases this method takes 0nly one parameter since it's the opening of a file
		/// in read mode that requires the file to already partially or fully existing in the cache,
		/// this method will not actually ensure that the available space does not underflow on the reserved space
		/// in the case that the <paremref name="available"/> is greater than the reserved space.
		/// </remarks>
		/// <param name="requiredSpace">The amount of space to allocate for the stream.</param>
		internal void MakeSureFreeSpace(long space)
		{
			// Files written and deleted since the last evaluation count too
			this.EvaluateUsedSpace();

			// Calculate the amount of free space in relation to the reserved space,
			// we still need to leave the reserved space after the operation.
			long free = this.AvailableSpace - space;
			// The test is strict, so when free equals reservedSpace the method goes on with
			// targetFree at 0 and the loop deletes nothing.
			if (free > this.reservedSpace)
			{
				// The early return skips deletion, but the evaluation above has already refreshed
				// usedSpace and the file order. After deletions, neither is refreshed until the
				// next evaluation.
				return;
			}

			// How many bytes must go to get back to the reserved margin. With maximumSpace 100MB,
			// usedSpace 95MB, reservedSpace 10MB and space 0, free is 5MB and targetFree is 5MB.
			// If usedSpace is above maximumSpace, free is negative and targetFree grows past
			// reservedSpace. When reservedSpace is at least maximumSpace, free can never exceed
			// it, so every call tries to delete files.
			long targetFree = this.reservedSpace - free;
			// Files are walked from index 0, the lowest score and most expendable, and the walk
			// stops once targetFree reaches 0 or below. The last deleted file can overshoot the
			// target by up to its own length.
			for (int i = 0; i < this.cachedFileInfos.Length && targetFree > 0L; ++i)
			{
				FileInfo fileInfo = this.cachedFileInfos[i];
				try
				{
					File.Delete(fileInfo.FullName);
					// The length is taken from the FileInfo snapshot of the last evaluation. It is
					// subtracted only after a successful delete, so a file that cannot be deleted
					// leaves the target unchanged and the next file is tried instead.
					targetFree -= fileInfo.Length;
				}
				catch
				{
					// Ignore any exceptions, nothing we can do
				}
			}
		}
	}
}
