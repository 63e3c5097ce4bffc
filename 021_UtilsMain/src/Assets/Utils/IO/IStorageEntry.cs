using System;

namespace Utils.IO
{
    /// <summary>
    /// The data of one key in a storage.
    /// </summary>
    public interface IStorageEntry
    {
        string Key { get; }

        bool IsSecured { get; }

        /// <summary>
        /// Gets the size of the data, in bytes.
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Gets the CRC-32 of the data.
        /// </summary>
        uint CRC { get; }

        DateTime LastModifiedUtc { get; }

        /// <summary>
        /// Gets the time the data was last set, in local time.
        /// </summary>
        DateTime LastModified { get; }
    }
}
