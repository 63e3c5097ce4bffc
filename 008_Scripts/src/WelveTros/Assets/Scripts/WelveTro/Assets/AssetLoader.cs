using System;
using System.Collections.Generic;
using UnityEngine;


namespace WelveTro.Assets
{
    /// <summary>
    /// Manages loading assets, handling whether or not they come from asset bundles or not.
    /// </summary>
    public static partial class AssetLoader
    {
        /*
         * Fields
         */

        /// <summary>
        /// The currently loaded asset bundle to load assets from. (can be null)
        /// </summary>
        private static AssetBundle assetBundle = null;

        /// <summary>
        /// The assets currently being loaded.
        /// </summary>
        private static Dictionary<string, AssetLoadRequest> loadingAssets =
            new Dictionary<string, AssetLoadRequest>();

        /// <summary>
        /// The assets that are already loaded.
        /// </summary>
        private static Dictionary<string, UnityEngine.Object> loadedAssets =
            new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// The referenced assets.
        /// </summary>
        private static Dictionary<int, ReferencedAsset> referencedAssets =
            new Dictionary<int, ReferencedAsset>();

        /// <summary>
        /// Callback for asset loading within the editor. Should only be set by editor code.
        /// </summary>
        internal static LoadAssetDelegate loadAssetEditor = null;


        /*
         * Methods
         */

        /// <summary>
        /// Attempts to find a loaded asset.
        /// </summary>
        ///
        /// <param name="assetLink">The asset link.</param>
        ///
        /// <returns>
        /// The loaded asset, or null if it is not loaded.
        /// </returns>
        private static UnityEngine.Object FindLoadedAsset(IAssetLink assetLink)
        {
            UnityEngine.Object loadedAsset;
            if (loadedAssets.TryGetValue(assetLink.AssetPath, out loadedAsset))
            {
                return loadedAsset;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Attempts to find an asset load request.
        /// </summary>
        /// 
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        /// 
        /// <returns>
        /// The asset load request, or null if not found or available.
        /// </returns>
        private static AssetLoadRequest FindAssetLoadRequest(IAssetLink assetLink)
        {
            UnityEngine.Object loadedAsset = FindLoadedAsset(assetLink);
            if (loadedAsset != null)
            {
                return new AssetLoadRequest(loadedAsset);
            }

            AssetLoadRequest loadRequest;
            if (loadingAssets.TryGetValue(assetLink.AssetPath, out loadRequest))
            {
                return loadRequest;
            }

            return null;
        }

        /// <summary>
        /// Adds an asset load request to the dictionary.
        /// </summary>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        /// 
        /// <param name="loadRequest">
        /// The load request.
        /// </param>
        private static void SaveLoadRequest(IAssetLink assetLink, AssetLoadRequest loadRequest)
        {
            if (loadRequest.IsDone)
            {
                UnityEngine.Object loadedAsset = loadRequest.Asset;
                if (loadedAsset != null)
                {
                    loadedAssets[assetLink.AssetPath] = loadedAsset;
                }
            }
            else
            {
                loadingAssets[assetLink.AssetPath] = loadRequest;

                loadRequest.doneCallback
                    += () =>
                    {
                        loadingAssets.Remove(assetLink.AssetPath);
                        UnityEngine.Object loadedAsset = loadRequest.Asset;
                        if (loadedAsset != null)
                        {
                            loadedAssets[assetLink.AssetPath] = loadedAsset;
                        }
                    };
            }
        }

        /// <summary>
        /// Registers a referenced asset.
        /// </summary>
        ///
        /// <param name="asset">
        /// The asset.
        /// </param>
        internal static void RegisterReferencedAsset(UnityEngine.Object asset)
        {
            int assetInstanceID = asset.GetInstanceID();
            ReferencedAsset referencedAsset;
            if (!referencedAssets.TryGetValue(assetInstanceID, out referencedAsset))
            {
                referencedAsset = new ReferencedAsset();
                referencedAssets.Add(assetInstanceID, referencedAsset);
            }

            referencedAsset.AddReference();
        }


        /*
         * Load Methods
         */

        /// <summary>
        /// Loads an asset.
        /// </summary>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        ///
        /// <returns>
        /// The asset, or null if it could not be loaded or was not found.
        /// </returns>
        internal static UnityEngine.Object LoadAsset(IAssetLink assetLink)
        {
            UnityEngine.Object loadedAsset = FindLoadedAsset(assetLink);
            if (loadedAsset != null)
            {
                return loadedAsset;
            }

            if (assetBundle != null)
            {
                return assetBundle.LoadAsset(assetLink.AssetPath);
            }
            else
            {
                string resourcePath = assetLink.ResourcePath;
                if (resourcePath != null)
                {
                    UnityEngine.Object asset = Resources.Load(resourcePath);
                    if (asset != null)
                    {
                        loadedAssets[assetLink.AssetPath] = asset;
                    }
                    return asset;
                }
                else
                {
                    Debug.LogErrorFormat(
                        "Unable to load the asset from resources: {0}",
                        assetLink.AssetPath);
                    return null;
                }
            }
        }

        /// <summary>
        /// Loads an asset.
        /// </summary>
        /// 
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        /// 
        /// <param name="type">
        /// The type of asset to load.
        /// </param>
        /// 
        /// <returns>
        /// The asset, or null if it could not be loaded or was not found.
        /// </returns>
        internal static UnityEngine.Object LoadAsset(IAssetLink assetLink, Type type)
        {
            UnityEngine.Object loadedAsset = FindLoadedAsset(assetLink);
            if (loadedAsset != null)
            {
                return loadedAsset;
            }

            if (assetBundle != null)
            {
                return assetBundle.LoadAsset(assetLink.AssetPath, type);
            }
            else
            {
                string resourcePath = assetLink.ResourcePath;
                if (resourcePath != null)
                {
                    UnityEngine.Object asset = Resources.Load(resourcePath, type);
                    if (asset != null)
                    {
                        loadedAssets[assetLink.AssetPath] = asset;
                    }
                    return asset;
                }
                else
                {
                    Debug.LogErrorFormat(
                        "Unable to load the asset from resources: {0}",
                        assetLink.AssetPath);
                    return null;
                }
            }
        }

        /// <summary>
        /// Loads an asset asynchronously.
        /// </summary>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        ///
        /// <returns>
        /// The asset load request, or null if it could not be loaded or was not found.
        /// </returns>
        internal static AssetLoadRequest LoadAssetAsync(IAssetLink assetLink)
        {
            AssetLoadRequest loadRequest = FindAssetLoadRequest(assetLink);
            if (loadRequest != null)
            {
                return loadRequest;
            }

            if (assetBundle != null)
            {
                AssetBundleRequest assetBundleRequest =
                    assetBundle.LoadAssetAsync(assetLink.AssetPath);

                if (assetBundleRequest != null)
                {
                    loadRequest = new AssetLoadRequest(assetBundleRequest);
                    SaveLoadRequest(assetLink, loadRequest);
                    return loadRequest;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                string resourcePath = assetLink.ResourcePath;
                if (resourcePath != null)
                {
                    ResourceRequest resourceRequest = Resources.LoadAsync(resourcePath);
                    if (resourceRequest != null)
                    {
                        loadRequest = new AssetLoadRequest(resourceRequest);
                        SaveLoadRequest(assetLink, loadRequest);
                        return loadRequest;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    Debug.LogErrorFormat(
                        "Unable to load the asset from resources: {0}",
                        assetLink.AssetPath);
                    return null;
                }
            }
        }

        /// <summary>
        /// Loads an asset asynchronously.
        /// </summary>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        /// 
        /// <param name="type">
        /// The type of asset to load.
        /// </param>
        ///
        /// <returns>
        /// The asset load request, or null if it could not be loaded or was not found.
        /// </returns>
        internal static AssetLoadRequest LoadAssetAsync(IAssetLink assetLink, Type type)
        {
            AssetLoadRequest loadRequest = FindAssetLoadRequest(assetLink);
            if (loadRequest != null)
            {
                return loadRequest;
            }

            if (assetBundle != null)
            {
                AssetBundleRequest assetBundleRequest =
                    assetBundle.LoadAssetAsync(assetLink.AssetPath, type);

                if (assetBundleRequest != null)
                {
                    loadRequest = new AssetLoadRequest(assetBundleRequest);
                    SaveLoadRequest(assetLink, loadRequest);
                    return loadRequest;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                string resourcePath = assetLink.ResourcePath;
                if (resourcePath != null)
                {
                    ResourceRequest resourceRequest = Resources.LoadAsync(resourcePath, type);
                    if (resourceRequest != null)
                    {
                        loadRequest = new AssetLoadRequest(resourceRequest);
                        SaveLoadRequest(assetLink, loadRequest);
                        return loadRequest;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    Debug.LogErrorFormat(
                        "Unable to load the asset from resources: {0}",
                        assetLink.AssetPath);
                    return null;
                }
            }
        }

        /// <summary>
        /// Loads an asset asynchronously.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// Asset type.
        /// </typeparam>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        ///
        /// <returns>
        /// The asset load request, or null if it could not be loaded or was not found.
        /// </returns>
        internal static AssetLoadRequest<T> LoadAssetAsync<T>(IAssetLink assetLink)
            where T : UnityEngine.Object
        {
            AssetLoadRequest<T> loadRequest = FindAssetLoadRequest<T>(assetLink);
            if (loadRequest != null)
            {
                return loadRequest;
            }

            if (assetBundle != null)
            {
                AssetBundleRequest assetBundleRequest =
                    assetBundle.LoadAssetAsync<T>(assetLink.AssetPath);

                if (assetBundleRequest != null)
                {
                    loadRequest = new AssetLoadRequest<T>(assetBundleRequest);
                    SaveLoadRequest(assetLink, loadRequest);
                    return loadRequest;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                string resourcePath = assetLink.ResourcePath;
                if (resourcePath != null)
                {
                    ResourceRequest resourceRequest = Resources.LoadAsync<T>(resourcePath);
                    if (resourceRequest != null)
                    {
                        loadRequest = new AssetLoadRequest<T>(resourceRequest);
                        SaveLoadRequest(assetLink, loadRequest);
                        return loadRequest;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    Debug.LogErrorFormat(
                        "Unable to load the asset from resources: {0}",
                        assetLink.AssetPath);
                    return null;
                }
            }
        }


        /*
         * Editor Load Methods
         */

        /// <summary>
        /// Loads an asset. This is a special method which loads an asset without the usual
        /// runtime semantics.
        /// </summary>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        ///
        /// <returns>
        /// The asset, or null if it could not be loaded or was not found.
        /// </returns>
        internal static UnityEngine.Object LoadAssetForEditor(IAssetLink assetLink)
        {
            return LoadAssetForEditor(assetLink, null);
        }

        /// <summary>
        /// Loads an asset. This is a special method which loads an asset without the usual
        /// runtime semantics.
        /// </summary>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        /// 
        /// <param name="type">
        /// The type of asset to load (optional).
        /// </param>
        ///
        /// <returns>
        /// The asset, or null if it could not be loaded or was not found.
        /// </returns>
        internal static UnityEngine.Object LoadAssetForEditor(IAssetLink assetLink, Type type)
        {
            if (loadAssetEditor != null)
            {
                return loadAssetEditor(assetLink.AssetPath, type);
            }
            else
            {
                return null;
            }
        }


        /*
         * Unload Methods
         */

        /// <summary>
        /// Unloads an asset.
        /// </summary>
        ///
        /// <param name="asset">
        /// The asset to unload.
        /// </param>
        internal static void UnloadAsset(UnityEngine.Object asset)
        {
            if (asset == null)
            {
                return;
            }

            ReferencedAsset referencedAsset;
            int instanceID = asset.GetInstanceID();
            if (referencedAssets.TryGetValue(instanceID, out referencedAsset))
            {
                if (referencedAsset.ReleaseReference() <= 0)
                {
                    referencedAssets.Remove(instanceID);

                    string pathOfAsset = null;
                    foreach (var pair in loadedAssets)
                    {
                        if (pair.Value == asset)
                        {
                            pathOfAsset = pair.Key;
                            break;
                        }
                    }
                    if (pathOfAsset != null)
                    {
                        loadedAssets.Remove(pathOfAsset);
                    }

                    Resources.UnloadAsset(asset);
                }
            }
            else
            {
                Debug.LogErrorFormat(
                    asset,
                    "Attempted to unload an asset that was not referenced in the first place: {0}",
                    asset.name);
            }
        }

        /// <summary>
        /// Unloads an asset, but only if it does not have any references left.
        /// </summary>
        /// 
        /// <param name="asset">
        /// The asset to unload.
        /// </param>
        /// 
        /// <returns>
        /// True if the asset was unloaded, i.e. if it had no references.
        /// </returns>
        internal static bool UnloadAssetWithoutReferences(UnityEngine.Object asset)
        {
            if (asset == null)
            {
                return false;
            }

            int instanceID = asset.GetInstanceID();
            if (!referencedAssets.ContainsKey(instanceID))
            {
                Resources.UnloadAsset(asset);
                return true;
            }
            else
            {
                return false;
            }
        }


        /*
         * Internal Methods
         */

        /// <summary>
        /// Sets the asset bundle for asset loading.
        /// </summary>
        /// 
        /// <param name="assetBundle">
        /// The asset bundle. (can be null)
        /// </param>
        public static void SetAssetBundle(AssetBundle assetBundle)
        {
            AssetLoader.assetBundle = assetBundle;
        }


        /*
         * Helper Types
         */

        /// <summary>
        /// Wrapper class for referenced assets.
        /// </summary>
        private class ReferencedAsset
        {
            /// <summary>
            /// The reference count.
            /// </summary>
            private int referenceCount;


            /// <summary>
            /// Adds a reference to the referenced asset.
            /// </summary>
            ///
            /// <returns>
            /// The new reference count.
            /// </returns>
            public int AddReference()
            {
                return ++referenceCount;
            }

            /// <summary>
            /// Releases a reference to the referenced asset.
            /// </summary>
            ///
            /// <returns>
            /// The new reference count.
            /// </returns>
            public int ReleaseReference()
            {
                return --referenceCount;
            }
        }

        /// <summary>
        /// A callback delegate for loading assets within the editor.
        /// </summary>
        /// 
        /// <param name="assetPath">
        /// The asset path.
        /// </param>
        /// 
        /// <param name="type">
        /// The type of asset to load (optional).
        /// </param>
        /// 
        /// <returns>
        /// The loaded asset, or null if it could not be loaded or found.
        /// </returns>
        internal delegate UnityEngine.Object LoadAssetDelegate(string assetPath, Type type);
    }
}
