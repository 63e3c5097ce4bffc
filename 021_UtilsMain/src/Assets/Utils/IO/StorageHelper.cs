using System;

namespace Utils.IO
{
    /// <summary>
    /// Helpers over storages.
    /// </summary>
    public static class StorageHelper
    {
        /// <summary>
        /// Copies every key of the source into the destination, replacing the keys it already holds.
        /// </summary>
        public static void MergeStorages(IStorage source, IStorage destination, bool saveDestination)
        {
            foreach (IStorageEntry entry in source)
            {
                byte[] data;
                if (source.TryGetByteData(entry.Key, out data))
                {
                    destination.SetByteData(entry.Key, entry.IsSecured, data);
                }
            }

            if (saveDestination)
            {
                destination.Save();
            }
        }
    }
}
