using System;
using System.Collections.Generic;

namespace Utils.IO
{
    /// <summary>
    /// A store of data by key. Changes are kept until <see cref="Save"/>.
    /// </summary>
    public interface IStorage : IEnumerable<IStorageEntry>
    {
        /// <summary>
        /// Gets the total size of the data held, in bytes.
        /// </summary>
        long TotalSize { get; }

        bool ContainsKey(string key);

        bool TryGetByteData(string key, out byte[] data);

        /// <summary>
        /// Gets the data of a key as UTF-8 text.
        /// </summary>
        bool TryGetStringData(string key, out string text);

        /// <summary>
        /// Sets a value of a key, kept as its JSON text; a secure key is not kept as plain text.
        /// </summary>
        void SetData<T>(string key, bool secure, T data);

        void SetByteData(string key, bool secure, byte[] data);

        void SetByteData(string key, bool secure, byte[] data, int offset, int count);

        /// <summary>
        /// Sets the data of a key to UTF-8 text.
        /// </summary>
        void SetStringData(string key, bool secure, string text);

        /// <summary>
        /// Writes the changes; false if they couldn't be written.
        /// </summary>
        bool Save();

        /// <summary>
        /// Gets the number of keys.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets whether there are changes not saved yet.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Gets the entry of a key; null if the key is missing.
        /// </summary>
        IStorageEntry GetEntry(string key);

        /// <summary>
        /// Gets the data of a key; null if the key is missing.
        /// </summary>
        byte[] GetByteData(string key);

        /// <summary>
        /// Gets the data of a key as UTF-8 text; null if the key is missing.
        /// </summary>
        string GetStringData(string key);

        /// <summary>
        /// Removes a key; false if it was missing.
        /// </summary>
        bool RemoveKey(string key);

        /// <summary>
        /// Removes every key.
        /// </summary>
        void Clear();
    }
}
