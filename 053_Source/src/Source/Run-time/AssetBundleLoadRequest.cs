/*
 * Keeps a set of asset bundles registered with the shared DynamicBundleLoader while this component
 * is enabled. OnEnable adds the configured streaming-asset bundles and, if asked, drains the
 * loader's contextual bundles. Each added path is recorded so OnDisable removes exactly those
 * again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Screens
{
    [AddComponentMenu("Screens/Asset Bundle Load Request")]
    class AssetBundleLoadRequest : MonoBehaviour
    {

#pragma warning disable 0649

        /// <summary>
        /// Relative path to the streaming assets to load while active.
        /// </summary>
        [SerializeField]
        private string[] assetBundles;

        /// <summary>
        /// Mark the contextual bundles to load while active.
        /// </summary>
        [SerializeField]
        private bool loadContextualBundles;

#pragma warning restore 0649

        private DynamicBundleLoader bundleLoader;
        /// <summary>
        /// Full paths added in OnEnable; OnDisable clears it, so re-enabling does not add them
        /// twice.
        /// </summary>
        private List<string> loadedBundles = new List<string>();

        void OnEnable()
        {
            bundleLoader = DynamicBundleLoader.BundleLoaderInstance;

            int count = (assetBundles != null) ? assetBundles.Length : 0;
            for (int i = 0; i < count; i++)
            {
                // Serialized entries are relative, so they are joined onto the streaming assets
                // folder.
                string bundle = Path.Combine(Application.streamingAssetsPath, assetBundles[i]);
                bundleLoader.AddBundle(bundle);
                loadedBundles.Add(bundle);
            }

            if (loadContextualBundles == true)
            {
                // Get all the current bundles
                string bundle = null;
                // Pops until the loader returns null, so this component takes over each contextual
                // bundle once.
                while ((bundle = bundleLoader.PopContextualBundle()) != null)
                {
                    bundleLoader.AddBundle(bundle);
                    loadedBundles.Add(bundle);
                }
            }
        }

        void OnDisable()
        {
            int count = loadedBundles.Count;
            for (int i = 0; i < count; i++)
            {
                // Uses the loader cached in OnEnable.
                bundleLoader.RemoveBundle(loadedBundles[i]);
            }

            loadedBundles.Clear();
        }
    }
}
