using UnityEngine;

namespace LearningLibrary
{
    public class StorageSettingsInitialization : MonoBehaviour
    {
        /// <summary>
        /// The absolute minimum we are willing to alllow the cache to be (currently 128 MB).
        /// If the persistent settings isn't set to at least this, the default limit is used.
        /// </summary>
        private const long MaxStorageBytesLowThreshold = 128 * (long)(1024 * 1024);

        private const long DefaultStorageBytes = 1024 * (long)(1024 * 1024);

        private void Start() { SetupStorageSettings(); }

        private void SetupStorageSettings()
        {
            Settings.PersistentSettings settings = Settings.PersistentSettings.Instance();
            Settings.SettingsOption generalOption = settings.settingsOption;

            LibraryContent.ContentCache contentCache = LibraryContent.ContentApplication.ContentCache;
            if (contentCache != null)
            {
                Debug.LogFormat("Initialize storage cache.");
                contentCache.InitializeStorage(); // Needs to be initialized before usage

                if (generalOption != null)
                {
                    long maxStorageBytes = generalOption.CacheStorageLimitBytes;
                    if (maxStorageBytes < MaxStorageBytesLowThreshold)
                    {
                        Debug.LogWarningFormat("Cache mas storage bytes below threshold ({0} < {1})... fixing.", maxStorageBytes, MaxStorageBytesLowThreshold);
                        maxStorageBytes          = DefaultStorageBytes;
                        generalOption.CacheStorageLimitBytes = DefaultStorageBytes;
                    }

                    Debug.LogFormat("Set cache max storage bytes: {0}", maxStorageBytes);
                    contentCache.CacheSizeLimit = maxStorageBytes;

                }
            }
            else
            {
                Debug.LogErrorFormat(this, "Unable to initialize the content cache storage without a content cache.");
            }
        }
    }
}
