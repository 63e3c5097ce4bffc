/*
 * Keeps an in-memory index of cached files keyed by integer file ID, where each ID maps to a
 * collection of entries that differ by version and carry path, size, CRC and last-used time.
 * Collections and entries hold a back-reference to the owning index and call its OnModified when
 * entries are added, removed or have their used time set, which turns HasBeenModified on; only
 * callers turn it off through the property setter. Serialize packs the lookup together with the
 * compatibility version, and LoadFromData unpacks such data and re-adds the entries through
 * AddFile. UsedStorageSize and SortFilesForEviction give the total stored size and a
 * least-recently-used ordering of entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LibraryContent.Database;
using UnityEngine;
using Utils;

namespace LibraryContent
{
	internal class ContentCacheIndex
	{
		#region Fields

		/// <summary>
		/// Holds every indexed version for one file ID in insertion order; Add, AddRange and a
		/// successful Remove report to the owning index, and with a null owner changes go
		/// unreported.
		/// </summary>
		public class IndexedFileCollection : IEnumerable<IndexedFileInformation>
		{
			#region Fields

			private readonly ContentCacheIndex cacheIndex;
			private List<IndexedFileInformation> files = new List<IndexedFileInformation>();

			#endregion

			#region Properties

			public int Count
			{
				get { return files.Count; }
			}

			#endregion

			public IndexedFileCollection(ContentCacheIndex cacheIndex)
			{
				this.cacheIndex = cacheIndex;
			}

			#region Indexer

			public IndexedFileInformation this[int index]
			{
				get { return files[index]; }
				// Replacing an entry through the indexer does not call OnModified, so the index is
				// not marked modified.
				set { files[index] = value; }
			}

			#endregion

			#region List

			public void Add(IndexedFileInformation file)
			{
				files.Add(file);

				if (cacheIndex != null)
				{
					cacheIndex.OnModified();
				}
			}

			/// <summary>
			/// IndexedFileInformation does not override Equals here, so this removes by reference;
			/// a miss returns false and leaves the modified flag alone.
			/// </summary>
			public bool Remove(IndexedFileInformation file)
			{
				bool result = files.Remove(file);

				if (result && cacheIndex != null)
				{
					cacheIndex.OnModified();
				}

				return result;
			}

			public void AddRange(IEnumerable<IndexedFileInformation> range)
			{
				files.AddRange(range);

				if (cacheIndex != null)
				{
					cacheIndex.OnModified();
				}
			}

			public IndexedFileInformation[] ToArray()
			{
				return files.ToArray();
			}

			#endregion

			#region IEnumerable

			public IEnumerator<IndexedFileInformation> GetEnumerator()
			{
				return files.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return files.GetEnumerator();
			}

			#endregion
		}

		/// <summary>
		/// Path, size, version and CRC are fixed at construction; UsedTime is the only mutable
		/// value and every set reports to the owning index.
		/// </summary>
		public class IndexedFileInformation
		{
			#region Fields

			private readonly ContentCacheIndex cacheIndex;

			private string cachePath;
			private long fileSize;
			private int version;
			private uint crc;
			private DateTime usedTime;

			#endregion

			#region Properties

			public string CachePath
			{
				get { return cachePath; }
			}

			public long FileSize
			{
				get { return fileSize; }
			}

			public int Version
			{
				get { return version; }
			}

			public uint Crc
			{
				get { return crc; }
			}

			public DateTime UsedTime
			{
				get { return usedTime; }
				// Any assignment marks the index modified, even when the new time equals the old
				// one.
				set
				{
					usedTime = value;
					OnModified();
				}
			}

			#endregion

			/// <summary>
			/// UsedTime is left at default(DateTime), i.e. DateTime.MinValue, so such an entry
			/// sorts first in SortFilesForEviction.
			/// </summary>
			public IndexedFileInformation(ContentCacheIndex cacheIndex)
			{
				this.cacheIndex = cacheIndex;

				cachePath = string.Empty;
				fileSize = 0;
				version = 0;
				crc = 0;
			}

			public IndexedFileInformation(ContentCacheIndex cacheIndex, string cachePath, long size, int version, uint crc)
			{
				this.cacheIndex = cacheIndex;

				this.cachePath = cachePath;
				this.fileSize = size;
				this.version = version;
				this.crc = crc;
			}

			private void OnModified()
			{
				if (cacheIndex != null)
				{
					cacheIndex.OnModified();
				}
			}
		}

		/// <summary>
		/// Collections stay in the dictionary after their last entry is removed; Contains(fileID)
		/// treats an empty collection as absent.
		/// </summary>
		private Dictionary<int, IndexedFileCollection> lookup = new Dictionary<int, IndexedFileCollection>();

		private bool hasBeenModified;

		/// <summary>
		/// Shape written by Serialize and read by LoadFromData; the stored compatibilityVersion
		/// lets loading detect data written under a different version.
		/// </summary>
		private struct CacheIndexData
		{
			public int compatibilityVersion;
			public Dictionary<int, IndexedFileCollection> fileIndex;
		}

		#endregion

		#region Properties

		/// <summary>
		/// OnModified only ever sets this to true; clearing it is left to the caller through this
		/// setter.
		/// </summary>
		public bool HasBeenModified
		{
			get { return hasBeenModified; }
			set { hasBeenModified = value; }
		}

		#endregion

		#region IndexedContainer

		internal void OnModified()
		{
			hasBeenModified = true;
		}

		/// <summary>
		/// Lazy iterator over all IDs and versions; adding or removing entries while it is being
		/// enumerated makes the underlying Dictionary or List enumerator throw
		/// InvalidOperationException.
		/// </summary>
		public IEnumerable<IndexedFileInformation> GetAllFiles()
		{
			foreach (KeyValuePair<int, IndexedFileCollection> kv in lookup)
			{
				IndexedFileCollection block = kv.Value;
				foreach (IndexedFileInformation file in block)
				{
					yield return file;
				}
			}
		}

		/// <summary>
		/// Returns null rather than an empty collection for an unknown ID.
		/// </summary>
		public IndexedFileCollection GetFileIndexCollection(int fileID)
		{
			IndexedFileCollection collection = null;
			if (lookup.TryGetValue(fileID, out collection))
			{
				return collection;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the live collection, not a copy, or null when the ID is unknown, so callers must
		/// null-check.
		/// </summary>
		public IEnumerable<IndexedFileInformation> GetFiles(int fileID)
		{
			IEnumerable<IndexedFileInformation> result = null;

			IndexedFileCollection collection = null;
			if (lookup.TryGetValue(fileID, out collection))
			{
				result = collection;
			}

			return result;
		}

		public IndexedFileInformation GetLatestVersionFile(int fileID, bool updateUsedTime = false)
		{
			IndexedFileInformation result = null;

			IndexedFileCollection collection = null;
			if (lookup.TryGetValue(fileID, out collection))
			{
				// Starting at -1 with a strict comparison means ties keep the earlier entry, and
				// if every version is below zero nothing is returned; e.g. versions 3, 7, 5 yield
				// the version 7 entry.
				int latestVersion = -1;
				foreach (IndexedFileInformation file in collection)
				{
					if (file.Version > latestVersion)
					{
						latestVersion = file.Version;
						result = file;
					}
				}
			}

			// Updating the used time goes through the property setter, so a lookup with
			// updateUsedTime also marks the index modified.
			if (updateUsedTime && result != null)
			{
				result.UsedTime = DateTime.UtcNow;
			}

			return result;
		}

		/// <summary>
		/// Gets the file with a given fileID and version.
		/// </summary>
		/// <returns>The IndexedFile if found; otherwise null.</returns>
		/// <param name="updateUsedTime">if set to <c>true</c> and a file was found, the used time for that file is set to UtcNow.</param>
		public IndexedFileInformation GetFile(int fileID, int version, bool updateUsedTime = false)
		{
			IndexedFileInformation result = null;

			IndexedFileCollection collection = null;
			if (lookup.TryGetValue(fileID, out collection))
			{
				// Takes the first match in insertion order; AddFile refuses duplicate versions, so
				// there is at most one.
				foreach (IndexedFileInformation file in collection)
				{
					if (file.Version == version)
					{
						result = file;
						break;
					}
				}
			}

			if (updateUsedTime && result != null)
			{
				result.UsedTime = DateTime.UtcNow;
			}

			return result;
		}

		public bool Contains(int fileID)
		{
			IndexedFileCollection collection = GetFileIndexCollection(fileID);
			// An ID whose collection has been emptied by removals counts as not contained.
			return (collection != null && collection.Count > 0);
		}

		/// <summary>
		/// Whether there's already a file for a specific fileID and version in the index.
		/// </summary>
		/// <returns><c>true</c>, if already contains, <c>false</c> otherwise.</returns>
		public bool Contains(int fileID, int version)
		{
			return (GetFile(fileID, version) != null);
		}

		/// <summary>
		/// Whether there's already a file for a specific fileID and crc in the index.
		/// </summary>
		/// <returns><c>true</c>, if already contains, <c>false</c> otherwise.</returns>
		public bool Contains(int fileID, uint crc)
		{
			bool result = false;
			IEnumerable<IndexedFileInformation> collection = GetFiles(fileID);
			if (collection != null)
			{
				// Matches the CRC against every version of the ID, not only the latest.
				foreach (IndexedFileInformation file in collection)
				{
					if (file.Crc == crc)
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Whether there's a file in the cache index that matches this path
		/// This is to make sure not to overwrite files not in the index.
		/// </summary>
		public bool ContainsFileWithPath(string path)
		{
			bool result = false;
			foreach (IndexedFileInformation file in GetAllFiles())
			{
				// string.Equals here is an ordinal, case-sensitive comparison across every entry
				// of every ID.
				if (string.Equals(file.CachePath, path))
				{
					result = true;
					break;
				}
			}

			return result;
		}

		public void AddFile(int fileID, string path, long length, int version, uint crc, DateTime usedTime)
		{
			// A duplicate (fileID, version) is logged and ignored, so the existing entry and its
			// data stay unchanged.
			if (Contains(fileID, version))
			{
				Debug.LogErrorFormat("FileIndex: Already added asset file for {0}, {1}.", fileID, version);
				return;
			}

			IndexedFileCollection collection = null;
			if (!lookup.TryGetValue(fileID, out collection))
			{
				// Collections are created on first use and are given this index as owner, so later
				// changes report back here.
				collection = new IndexedFileCollection(this);
				lookup[fileID] = collection;
			}

			var file = new IndexedFileInformation(this, path, length, version, crc);
			// UsedTime is set before the entry joins the collection; both the setter and Add mark
			// the index modified.
			file.UsedTime = usedTime;
			collection.Add(file);
		}

		public void RemoveFile(int fileID, int version)
		{
			IndexedFileInformation file = GetFile(fileID, version);
			if (file == null)
			{
				Debug.LogErrorFormat("FileIndex: No file for {0}, {1}", fileID, version);
				return;
			}

			// Indexing the dictionary directly cannot miss here, because GetFile only returns
			// non-null when the ID key exists.
			lookup[fileID].Remove(file);
		}

		public void RemoveFile(string path)
		{
			// Matches are gathered first and removed afterwards, since removing while stepping
			// forward through the same list would skip the element after each removal; the buffer
			// is cleared per collection.
			var tmpList = new List<IndexedFileInformation>();

			foreach (KeyValuePair<int, IndexedFileCollection> kv in lookup)
			{
				IndexedFileCollection collection = kv.Value;
				for (int i = 0; i < collection.Count; i++)
				{
					IndexedFileInformation file = collection[i];
					if (string.Equals(file.CachePath, path))
					{
						tmpList.Add(file);
					}
				}

				for (int i = 0; i < tmpList.Count; i++)
				{
					collection.Remove(tmpList[i]);
				}

				tmpList.Clear();
			}
		}

		/// <summary>
		/// Removes the given object by reference from every collection without stopping at the
		/// first hit.
		/// </summary>
		public void RemoveFile(IndexedFileInformation file)
		{
			Dictionary<int, IndexedFileCollection>.Enumerator enumerator = lookup.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IndexedFileCollection collection = enumerator.Current.Value;
				if (collection != null)
				{
					collection.Remove(file);
				}
			}
		}

		public void Clear()
		{
			lookup.Clear();
			// Marks the index modified even when it was already empty.
			OnModified();
		}

		#endregion


		public byte[] Serialize()
		{
			// The live lookup, with its collections and entries, is handed to BPack together with
			// the current compatibility version.
			var data = new CacheIndexData()
			{
				compatibilityVersion = ContentCompatibility.CompatibilityVersion,
				fileIndex = lookup, // NOTE: lookup cannot be null.
			};

			return BPack.Serialize(data, true);
		}

		/// <summary>
		/// Merges the parsed entries into the current lookup rather than replacing it; returns
		/// false for null or empty data, a deserialization exception or a null lookup, and true
		/// otherwise even if nothing was added.
		/// </summary>
		public bool LoadFromData(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}

			Dictionary<int, IndexedFileCollection> parsedLookup = null;
			bool compatibilityMatches = false;
			try
			{
				CacheIndexData cacheData = BPack.Deserialize<CacheIndexData>(data);
				compatibilityMatches = (cacheData.compatibilityVersion == ContentCompatibility.CompatibilityVersion);
				parsedLookup = cacheData.fileIndex;
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("Couldn't deserialize file index data: {0}.", data);
				Debug.LogException(e);
				return false;
			}

			if (parsedLookup == null)
			{
				return false;
			}

			ContentDatabase db = ContentApplication.ContentDatabase;
			foreach (var kvp in parsedLookup)
			{
				int fileID = kvp.Key;
				IndexedFileCollection collection = kvp.Value;

				AssetFile assetFile = db.GetAssetFileByID(fileID);
				// IDs unknown to the content database are dropped entirely.
				if (assetFile != null)
				{
					// On a version mismatch only asset-bundle entries are dropped; e.g. an ID
					// whose type is not AssetBundle is kept even when the stored version differs.
					if (compatibilityMatches || assetFile.AssetType != AssetType.AssetBundle)
					{
						for (int i = 0; i < collection.Count; ++i)
						{
							IndexedFileInformation file = collection[i];
							// Re-adding through AddFile creates fresh entries owned by this index,
							// skips (id, version) pairs already present and marks the index
							// modified.
							AddFile(fileID, file.CachePath, file.FileSize, file.Version, file.Crc, file.UsedTime);
						}
					}
				}
			}

			return true;
		}

		public long UsedStorageSize()
		{
			long size = 0;
			// Sums the sizes of every version of every ID; an empty index yields 0.
			foreach (KeyValuePair<int, IndexedFileCollection> kv in lookup)
			{
				IndexedFileCollection block = kv.Value;

				for (int i = 0; i < block.Count; i++)
				{
					IndexedFileInformation file = block[i];
					size += file.FileSize;
				}
			}

			return size;
		}

		/// <summary>
		/// Sorts a list of files and returns them in an array, with the least
		/// recently used file as the first element.
		/// </summary>
		public static IndexedFileInformation[] SortFilesForEviction(IEnumerable<IndexedFileInformation> files)
		{
			// Create a new list.
			var list = new List<IndexedFileInformation>(files);

			// Sort list.
			list.Sort((IndexedFileInformation a, IndexedFileInformation b) =>
			{
				// List.Sort is not stable, so entries with equal used times may come out in any
				// order.
				return DateTime.Compare(a.UsedTime, b.UsedTime);
			});

			// Convert back to array.
			return list.ToArray();
		}
	}
}
