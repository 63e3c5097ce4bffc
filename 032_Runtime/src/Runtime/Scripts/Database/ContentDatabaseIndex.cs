/*
 * Stores database file records grouped by compatibility version, where each version holds one main
 * content record plus any number of named records. Getters return false with a default record when
 * the version or name is missing. Setters create the version entry and the name map on demand.
 * Names are lowercased on both set and get, so "Main" and "main" reach the same entry.
 */
using System;
using System.Collections.Generic;
using Utils;

namespace LibraryContent.Database
{
	[Serializable]
	internal sealed class ContentDatabaseIndex
	{
		/// <summary>
		/// Records for one compatibility version; the named map stays null until the first named
		/// record is set.
		/// </summary>
		[Serializable]
		private sealed class DatabaseCollection
		{
			[SerializedProperty("c")]
			private DatabaseInfo content;

			[SerializedProperty("o")]
			private Dictionary<string, DatabaseInfo> other;

			public DatabaseInfo ContentDatabaseInfo
			{
				get { return content; }
				set { content = value; }
			}

			/// <summary>
			/// Returns false with a default record while no named record has been set.
			/// </summary>
			public bool GetDatabaseInfo(string databaseName, out DatabaseInfo databaseInfo)
			{
				if (other != null)
				{
					return other.TryGetValue(databaseName, out databaseInfo);
				}

				databaseInfo = default(DatabaseInfo);
				return false;
			}

			public void SetDatabaseInfo(string databaseName, DatabaseInfo databaseInfo)
			{
				if (other == null)
				{
					other = new Dictionary<string, DatabaseInfo>();
				}

				other[databaseName] = databaseInfo;
			}
		}

		/// <summary>
		/// A value type, so GetDatabaseInfo hands out a copy and edits to it reach the index only
		/// when passed back to SetDatabaseInfo.
		/// </summary>
		[Serializable]
		public struct DatabaseInfo
		{
			[SerializedProperty("fid")]
			private int fileID;

			[SerializedProperty("ver")]
			private int version;

			[SerializedProperty("crc")]
			private uint crc;

			[SerializedProperty("hash")]
			private string hash;

			[SerializedProperty("date")]
			private DateTime updatedDate;

			public int FileID
			{
				get { return fileID; }
				set { fileID = value; }
			}

			public int Version
			{
				get { return version; }
				set { version = value; }
			}

			public uint Crc
			{
				get { return crc; }
				set { crc = value; }
			}

			public string Hash
			{
				get { return hash; }
				set { hash = value; }
			}

			public DateTime UpdatedDate
			{
				get { return updatedDate; }
				set { updatedDate = value; }
			}

			public DatabaseInfo(int fileID, int version, uint crc, string hash, DateTime updatedDate)
			{
				this.fileID = fileID;
				this.version = version;
				this.crc = crc;
				this.hash = hash;
				this.updatedDate = updatedDate;
			}
		}
		
		/// <summary>
		/// Initialized here, yet every method checks for null, so a null value reads as empty and
		/// is replaced on the next set.
		/// </summary>
		[SerializedProperty("dbs")]
		private Dictionary<int, DatabaseCollection> databases = new Dictionary<int, DatabaseCollection>();
		
		public bool GetDatabaseInfo(int compatibilityVerison, out DatabaseInfo databaseInfo)
		{
			DatabaseCollection collection;
			if (databases != null && databases.TryGetValue(compatibilityVerison, out collection))
			{
				// Only the main record is read; a version created through the named setter alone
				// returns true with a default main record.
				databaseInfo = collection.ContentDatabaseInfo;
				return true;
			}

			databaseInfo = default(DatabaseInfo);
			return false;
		}

		public bool GetDatabaseInfo(int compatibilityVerison, string databaseName, out DatabaseInfo databaseInfo)
		{
			if (databaseName == null)
			{
				throw new ArgumentNullException("databaseName");
			}

			DatabaseCollection collection;
			if (databases != null && databases.TryGetValue(compatibilityVerison, out collection))
			{
				// Lowercased to match the key form written by the named setter.
				databaseName = databaseName.ToLowerInvariant();
				return collection.GetDatabaseInfo(databaseName, out databaseInfo);
			}

			databaseInfo = default(DatabaseInfo);
			return false;
		}

		public void SetDatabaseInfo(int compatibilityVerison, DatabaseInfo databaseInfo)
		{
			if (databases == null)
			{
				databases = new Dictionary<int, DatabaseCollection>();
			}

			DatabaseCollection collection;
			if (!databases.TryGetValue(compatibilityVerison, out collection))
			{
				collection = new DatabaseCollection();
				databases.Add(compatibilityVerison, collection);
			}

			// Replaces the main record; named records of the same version are left untouched.
			collection.ContentDatabaseInfo = databaseInfo;
		}

		public void SetDatabaseInfo(int compatibilityVerison, string databaseName, DatabaseInfo databaseInfo)
		{
			if (databaseName == null)
			{
				throw new ArgumentNullException("databaseName");
			}

			if (databases == null)
			{
				databases = new Dictionary<int, DatabaseCollection>();
			}

			DatabaseCollection collection;
			if (!databases.TryGetValue(compatibilityVerison, out collection))
			{
				collection = new DatabaseCollection();
				databases.Add(compatibilityVerison, collection);
			}

			databaseName = databaseName.ToLowerInvariant();
			collection.SetDatabaseInfo(databaseName, databaseInfo);
		}
	}
}
