using System;
using Utils;

namespace LibraryContent.Database
{
	/// <summary>
	/// Describes an asset file version on the server.
	/// </summary>
	[Serializable]
	public struct AssetFileVersion
	{
		#region Private Members

#pragma warning disable 0649
		[SerializedProperty("asset_file_mid")]
		private int fileID;

		[SerializedProperty("version")]
		private int version;

		[SerializedProperty("platform")]
		private string platform;

		[SerializedProperty("crc")]
		private uint crc;

		[SerializedProperty("size")]
		private long size;

		[SerializedProperty("compatibility_version")]
		private int compatibilityVersion;
#pragma warning restore 0649

		#endregion // Private Members

		/// <summary>
		/// Gets the asset file server MID.
		/// </summary>
		/// <value>The file MID.</value>
		public int FileID { get { return fileID; } }

		/// <summary>
		/// Gets the file version.
		/// </summary>
		/// <value>The file version.</value>
		public int Version { get { return version; } }

		/// <summary>
		/// Gets the platform name of the file from the associated <see cref="AssetPlatform"/>.
		/// </summary>
		/// <value>The platform name.</value>
		public string Platform { get { return platform; } }

		/// <summary>
		/// Gets the file contents checksum.
		/// </summary>
		/// <value>The checksum.</value>
		public uint CRC { get { return crc; } }

		/// <summary>
		/// Gets the file size in bytes.
		/// </summary>
		/// <value>The size.</value>
		public long Size { get { return size; } }

		/// <summary>
		/// Gets the file compatibility version.
		/// </summary>
		/// <value>The compatibility version.</value>
		public int CompatibilityVersion { get { return compatibilityVersion; } }

		internal AssetFileVersion(int fileID, int version, string platform, uint crc, long size, int compatibilityVersion)
		{
			this.fileID = fileID;
			this.version = version;
			this.platform = platform;
			this.crc = crc;
			this.size = size;
			this.compatibilityVersion = compatibilityVersion;
		}

		public override string ToString()
		{
			return string.Format("[{0} v{1} ({2})]", fileID, version, platform);
		}
	}
}
