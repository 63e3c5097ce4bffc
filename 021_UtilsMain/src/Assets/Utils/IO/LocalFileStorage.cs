/*
 * Keeps every entry in memory, decoded and decrypted, from construction on. Reads, writes and
 * removals touch only the dictionary and isModified, and nothing reaches the file until Save. Save
 * turns each entry's bytes into base64 text, encrypting secure entries first, and writes the whole
 * dictionary as JSON. The constructor reverses those steps key by key and skips keys that fail.
 * Entry objects serve both as the serialized form and as the values handed out by GetEntry and
 * enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utils.IO
{
    /// <summary>
    /// A storage kept in one local file: a JSON object of the keys, each with its data in base64, its secure flag
    /// and the time it was last set. Secure data is kept AES-encrypted.
    /// </summary>
    public class LocalFileStorage : IStorage
    {
        private sealed class Entry : IStorageEntry
        {
            public bool secure;
            public DateTime modified;
            /// <summary>
            /// Base64 of the stored bytes, encrypted when secure; only Save fills it, so it is
            /// stale for entries set since the last Save.
            /// </summary>
            public string data;

            /// <summary>
            /// Not written to the file: key is restored from the dictionary key on load, and bytes
            /// holds the decoded, decrypted data every reader uses.
            /// </summary>
            [NonSerialized]
            public string key;
            [NonSerialized]
            public byte[] bytes;

            public string Key { get { return key; } }
            public bool IsSecured { get { return secure; } }
            public int Size { get { return bytes.Length; } }
            /// <summary>
            /// Recomputed from the bytes on every read.
            /// </summary>
            public uint CRC { get { return Utils.CRC.ComputeCRC32(bytes, 0, bytes.Length); } }
            public DateTime LastModifiedUtc { get { return modified; } }
            public DateTime LastModified { get { return modified.ToLocalTime(); } }
        }

        private readonly string filePath;
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private bool isModified;

        /// <summary>
        /// Opens the storage of a file; a missing or unreadable file gives an empty storage.
        /// </summary>
        public LocalFileStorage(string filePath)
        {
            if (filePath == null) throw new ArgumentNullException("filePath");

            this.filePath = filePath;

            Dictionary<string, Entry> stored;
            if (File.Exists(filePath) && Json.TryDeserialize(File.ReadAllText(filePath), false, out stored) && stored != null)
            {
                foreach (KeyValuePair<string, Entry> pair in stored)
                {
                    // Each key is read in its own try, so a bad base64 string or a failed
                    // decryption drops and logs only that key while the rest still load.
                    try
                    {
                        Entry entry = pair.Value;
                        entry.key = pair.Key;
                        entry.bytes = Convert.FromBase64String(entry.data);
                        if (entry.secure)
                        {
                            entry.bytes = Crypt(pair.Key, entry.bytes, false);
                        }
                        entries[pair.Key] = entry;
                    }
                    catch (Exception e)
                    {
                        Logging.LogError("LocalFileStorage {0}: key {1} can't be read: {2}", filePath, pair.Key, e.Message);
                    }
                }
            }
        }

        public long TotalSize
        {
            get
            {
                long size = 0L;
                foreach (Entry entry in entries.Values)
                {
                    size += entry.bytes.Length;
                }
                return size;
            }
        }

        public bool ContainsKey(string key)
        {
            return entries.ContainsKey(key);
        }

        /// <summary>
        /// Not part of IStorage: reads the key's text and parses it as JSON; a missing key or a
        /// failed parse gives default(T) and false.
        /// </summary>
        public bool TryGetData<T>(string key, out T data)
        {
            string json;
            if (TryGetStringData(key, out json) && Json.TryDeserialize(json, false, out data))
            {
                return true;
            }
            data = default(T);
            return false;
        }

        public bool TryGetByteData(string key, out byte[] data)
        {
            Entry entry;
            if (entries.TryGetValue(key, out entry))
            {
                // A copy is returned, so changes to the returned array don't reach the stored
                // data.
                data = (byte[])entry.bytes.Clone();
                return true;
            }
            data = null;
            return false;
        }

        public bool TryGetStringData(string key, out string text)
        {
            Entry entry;
            text = entries.TryGetValue(key, out entry) ? Encoding.UTF8.GetString(entry.bytes) : null;
            // Success is judged by a non-null text, which only a missing key fails to give.
            return text != null;
        }

        public void SetData<T>(string key, bool secure, T data)
        {
            SetStringData(key, secure, Json.Serialize(data, true));
        }

        public void SetByteData(string key, bool secure, byte[] data)
        {
            SetByteData(key, secure, data, 0, data.Length);
        }

        public void SetByteData(string key, bool secure, byte[] data, int offset, int count)
        {
            if (key == null) throw new ArgumentNullException("key");

            // The range is copied, so later changes to the caller's array don't reach the entry. A
            // new Entry replaces any old one, with the new secure flag and the current UTC time.
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(data, offset, bytes, 0, count);
            entries[key] = new Entry() { key = key, secure = secure, modified = DateTime.UtcNow, bytes = bytes };
            isModified = true;
        }

        public void SetStringData(string key, bool secure, string text)
        {
            SetByteData(key, secure, Encoding.UTF8.GetBytes(text));
        }

        public bool Save()
        {
            try
            {
                foreach (Entry entry in entries.Values)
                {
                    // Secure entries get a fresh IV on every Save, so their stored text changes
                    // even when the data hasn't.
                    entry.data = Convert.ToBase64String(entry.secure ? Crypt(entry.key, entry.bytes, true) : entry.bytes);
                }

                string directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(directory);
                File.WriteAllText(filePath, Json.Serialize(entries, true));
                // An exception anywhere above leaves isModified set, so the changes still count as
                // unsaved.
                isModified = false;
                return true;
            }
            catch (Exception e)
            {
                Logging.LogError("LocalFileStorage {0} can't be saved: {1}", filePath, e.Message);
                return false;
            }
        }

        public IEnumerator<IStorageEntry> GetEnumerator()
        {
            // Enumerates a snapshot, so keys can be set or removed while iterating.
            return new List<IStorageEntry>(entries.Values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get { return entries.Count; }
        }

        public bool IsModified
        {
            get { return isModified; }
        }

        public IStorageEntry GetEntry(string key)
        {
            Entry entry;
            return entries.TryGetValue(key, out entry) ? entry : null;
        }

        public byte[] GetByteData(string key)
        {
            byte[] data;
            TryGetByteData(key, out data);
            return data;
        }

        public string GetStringData(string key)
        {
            string text;
            TryGetStringData(key, out text);
            return text;
        }

        public bool RemoveKey(string key)
        {
            if (!entries.Remove(key))
            {
                return false;
            }
            isModified = true;
            return true;
        }

        public void Clear()
        {
            // Clearing an empty storage doesn't mark it modified, just as RemoveKey doesn't for a
            // missing key.
            if (entries.Count > 0)
            {
                entries.Clear();
                isModified = true;
            }
        }

        // AES with a key drawn from the entry's key; the IV leads the encrypted bytes.
        private static byte[] Crypt(string key, byte[] data, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                // The 32-byte SHA-256 of a fixed prefix plus the entry key gives an AES-256 key,
                // so data encrypted under one key name is decrypted with that same name on load.
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("Utils.IO.LocalFileStorage#" + key));
                if (encrypt)
                {
                    byte[] iv = RandomNumberGenerator.GetBytes(16);
                    byte[] cipher = aes.EncryptCbc(data, iv);
                    // The output is the IV (16 bytes) followed by the ciphertext, padded by CBC's
                    // default PKCS7: 5 plain bytes give 16 cipher bytes, 32 bytes in all, or 44
                    // base64 characters in the file.
                    byte[] result = new byte[16 + cipher.Length];
                    iv.CopyTo(result, 0);
                    cipher.CopyTo(result, 16);
                    return result;
                }
                // Decryption splits the same layout: the first 16 bytes are the IV and the rest is
                // the ciphertext.
                return aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), new ReadOnlySpan<byte>(data, 0, 16));
            }
        }
    }
}
