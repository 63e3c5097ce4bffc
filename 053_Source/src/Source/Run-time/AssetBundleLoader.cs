using System;
using UnityEngine;

namespace Screens
{
    /// <summary>
    /// Handles loading/unloading asset bundles.
    /// </summary>
    public class AssetBundleLoader
    {
        // Prefixes used to check if a string value can possibly be a local file path.
        private const string FileProtocolScheme = "file://";
        private const string AndroidJarPathPrefix = "jar:";

        private string bundlePath = "";
        private uint bundleCrc;
        private AssetBundleCreateRequest loadRequest;
        private AssetBundle loadedBundle;

        /// <summary>
        /// Indicates whether the asset bundle is currently loaded.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return loadedBundle != null;
            }
        }

        /// <summary>
        /// Indicates whether the asset bundle is currently loaded or in the process of loading.
        /// </summary>
        public bool IsLoadedOrLoading
        {
            get
            {
                return
                    (loadedBundle != null) ||
                    ((loadRequest != null) && (loadRequest.isDone == false));
            }
        }

        /// <summary>
        /// Indicates the progress of loading the asset bundle.
        /// </summary>
        /// <remarks>
        /// Value is between 0 and 1.
        /// This value may not be reliable when loading from a local file path.
        /// </remarks>
        public float Progress
        {
            get
            {
                if (loadedBundle != null)
                {
                    return 1.0f;
                }

                if (loadRequest == null)
                {
                    return 0;
                }

                return loadRequest.progress;
            }
        }

        /// <summary>
        /// Returns the loaded asset bundle.
        /// </summary>
        public AssetBundle LoadedBundle
        {
            get
            {
                return loadedBundle;
            }
        }

        public AssetBundleLoader(string bundlePath)
        {
            this.bundlePath = FixAssetBundlePath(bundlePath);
        }

        public AssetBundleLoader(string bundlePath, uint bundleCrc)
        {
            this.bundlePath = FixAssetBundlePath(bundlePath);
            this.bundleCrc = bundleCrc;
        }

        [Obsolete("Bundle versions are no longer supported.")]
        public AssetBundleLoader(string bundlePath, int bundleVersion)
        {
            this.bundlePath = FixAssetBundlePath(bundlePath);
        }

        /// <summary>
        /// Load the asset bundle.
        /// </summary>
        public void Load()
        {
            if (loadRequest != null)
            {
                Debug.LogWarningFormat("Screens: Can't load asset bundle: already loading.");
                return;
            }
            
            if (loadedBundle != null)
            {
                Debug.LogWarningFormat("Screens: Can't load asset bundle: already loaded.");
                return;
            }

            loadRequest = AssetBundle.LoadFromFileAsync(bundlePath, bundleCrc);
        }

        public void Unload()
        {
            if (loadedBundle == null)
            {
                Debug.LogError("Screens: Can't unload asset bundle: not loaded.");
                return;
            }

            loadedBundle.Unload(unloadAllLoadedObjects: true);
            loadedBundle = null;
            loadRequest = null;

            Debug.LogFormat("Screens: Unloaded asset bundle: {0}", bundlePath);
        }

        public void ProcessLoading()
        {
            if (loadRequest == null)
            {
                return;
            }

            if (loadRequest.isDone == true)
            {
                loadedBundle = loadRequest.assetBundle;
                if (IsLoaded)
                {
                    Debug.LogFormat("Screens: Loaded asset bundle: {0}", bundlePath);
                }
                else
                {
                    Debug.LogFormat("Screens: Failed to load asset bundle: {0}", bundlePath);
                }

                loadRequest = null;
            }
        }

        public static string FixAssetBundlePath(string path)
        {
            path = path.Replace('\\', '/');
            if (path.StartsWith(FileProtocolScheme))
            {
                path = path.Substring(FileProtocolScheme.Length);
            }

            // Note: We can't compute the full path of an Android URI that looks like
            // 'jar:file:///path/to/package.apk!/assets/bundle.unity3d'
            if (path.StartsWith(AndroidJarPathPrefix) == false)
            {
                path = System.IO.Path.GetFullPath(path);
            }

            return path;
        }
    }
}
