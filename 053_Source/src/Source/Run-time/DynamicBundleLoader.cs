/*
 * Keeps the set of loaded asset bundles in line with per-path reference counts that callers raise
 * and lower, reconciling once per frame. Each Update rebuilds the load and unload queues from
 * those counts. It then starts queued loads, unloads queued bundles, and advances in-flight
 * AssetBundleLoader requests. A bundle moves from loadBundles to loadingBundles, then to
 * loadedBundles, or to processingScenes until the AdditiveSceneLoader reports every scene loaded.
 * Changes to the combined loading flag and progress are then raised as events, and a lazily
 * created hidden singleton hosts the component so Update runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Screens
{
    /// <summary>
    /// Dynamically loads and unloads asset bundles.
    /// </summary>
    public class DynamicBundleLoader : MonoBehaviour
    {
        public delegate void LoaderIsLoadingCallback(DynamicBundleLoader bundleLoader, bool isLoading);
        public delegate void LoaderProgressCallback(DynamicBundleLoader bundleLoader, float progress);

        /// <summary>
        /// Set by the getter or by Awake and cleared in OnDestroy, so the getter recreates the host
        /// object after it is destroyed.
        /// </summary>
        private static DynamicBundleLoader bundleLoaderInstance;

        private bool isLoading = false;
        private float loadingProgress = 0;
        private LoaderIsLoadingCallback onIsLoadingChanged;
        /// <summary>
        /// Last values handed to the callbacks; Update compares against them so each event fires
        /// only when its value changes.
        /// </summary>
        private bool previousIsLoading = false;
        private LoaderProgressCallback onLoadingProgressChanged;
        private float previousProgress = 0;

        /// <summary>
        /// A last-in, first-out stack of normalized paths; no loading or unloading step in this
        /// class reads it.
        /// </summary>
        private List<string> contextualBundles = new List<string>();

        /// <summary>
        /// Reference count per normalized path; an entry exists only while its count is at least 1,
        /// so presence means the bundle is wanted.
        /// </summary>
        private Dictionary<string, int> desiredBundlesList = new Dictionary<string, int>();
        private List<string> loadBundles = new List<string>();
        private List<string> unloadBundles = new List<string>();
        /// <summary>
        /// Scratch buffer shared by several methods to collect keys during enumeration; each user
        /// clears it before returning.
        /// </summary>
        private List<string> removeList = new List<string>();

        /// <summary>
        /// A path sits in at most one of these three maps at a time, tracking whether it is
        /// reading, fully loaded, or waiting for its scenes.
        /// </summary>
        private Dictionary<string, AssetBundleLoader> loadingBundles = new Dictionary<string, AssetBundleLoader>();
        private Dictionary<string, AssetBundleLoader> loadedBundles = new Dictionary<string, AssetBundleLoader>();
        private Dictionary<string, AssetBundleLoader> processingScenes = new Dictionary<string, AssetBundleLoader>();
        private AdditiveSceneLoader sceneLoader = new AdditiveSceneLoader();

        /// <summary>
        /// The bundle loader singleton instance.
        /// Will be automatically created if needed.
        /// </summary>
        public static DynamicBundleLoader BundleLoaderInstance
        {
            get
            {
                if (bundleLoaderInstance == null)
                {
                    // HideAndDontSave keeps the host object out of the hierarchy and out of saved
                    // scenes.
                    GameObject loaderObject = new GameObject("__Screens.DynamicBundleLoader");
                    loaderObject.hideFlags = HideFlags.HideAndDontSave;
                    bundleLoaderInstance = loaderObject.AddComponent<DynamicBundleLoader>();
                }

                return bundleLoaderInstance;
            }
        }

        /// <summary>
        /// Indicates if the loader is currently loading something.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
        }

        /// <summary>
        /// Returns the loading progress.
        /// </summary>
        public float LoadingProgress
        {
            get
            {
                return loadingProgress;
            }
        }

        /// <summary>
        /// Notifies when the loader begins loading or finishes.
        /// </summary>
        public event LoaderIsLoadingCallback OnIsLoadingChanged
        {
            add
            {
                onIsLoadingChanged += value;
            }

            remove
            {
                onIsLoadingChanged -= value;
            }
        }

        /// <summary>
        /// Notifies of progress while loading.
        /// </summary>
        public event LoaderProgressCallback OnLoadingProgressChanged
        {
            add
            {
                onLoadingProgressChanged += value;
            }

            remove
            {
                onLoadingProgressChanged -= value;
            }
        }

        /// <summary>
        /// Add an asset bundle to be loaded.
        /// </summary>
        /// <param name="bundle">The bundle path to load.</param>
        public void AddBundle(string bundle)
        {
            bundle = AssetBundleLoader.FixAssetBundlePath(bundle);

            int refCount = 0;
            // TryGetValue leaves refCount at 0 for a new path, so the first add stores 1; the load
            // itself is only queued on the next Update.
            desiredBundlesList.TryGetValue(bundle, out refCount);

            refCount += 1;
            desiredBundlesList[bundle] = refCount;
        }

        /// <summary>
        /// Remove an asset bundle to be unloaded.
        /// </summary>
        /// <param name="bundle">The bundle path to unload.</param>
        public void RemoveBundle(string bundle)
        {
            bundle = AssetBundleLoader.FixAssetBundlePath(bundle);

            int refCount = 0;
            // Removing a path that was never added does nothing, so counts never go negative.
            if (desiredBundlesList.TryGetValue(bundle, out refCount))
            {
                refCount -= 1;
                if (refCount == 0)
                {
                    // Dropping the entry at zero is what lets RefreshUnloadBundlesList see the
                    // bundle as unreferenced and queue its unload.
                    desiredBundlesList.Remove(bundle);
                }
                else
                {
                    desiredBundlesList[bundle] = refCount;
                }
            }
        }

        /// <summary>
        /// Push a bundle path to the contextual bundles list.
        /// </summary>
        /// <param name="bundle">The bundle path to push.</param>
        public void PushContextualBundle(string bundle)
        {
            bundle = AssetBundleLoader.FixAssetBundlePath(bundle);
            contextualBundles.Add(bundle);
        }

        /// <summary>
        /// Push all currently loaded bundles to the contextual bundles list.
        /// </summary>
        public void PushCurrentBundlesToContextual()
        {
            // Only fully loaded bundles are pushed, in dictionary order; bundles still loading or
            // waiting on scenes are left out.
            var e = loadedBundles.GetEnumerator();
            while (e.MoveNext())
            {
                contextualBundles.Add(e.Current.Key);
            }
        }

        /// <summary>
        /// Returns the most recently pushed path, or null when the stack is empty.
        /// </summary>
        public string PopContextualBundle()
        {
            string bundle = null;

            int count = contextualBundles.Count;
            if (count > 0)
            {
                int last = count - 1;
                bundle = contextualBundles[last];
                contextualBundles.RemoveAt(last);
            }

            return bundle;
        }

        public void ClearContextualBundles()
        {
            contextualBundles.Clear();
        }

        public string[] GetLoadedBundles()
        {
            List<string> bundles = new List<string>(loadedBundles.Count);

            var e = loadedBundles.GetEnumerator();
            while (e.MoveNext())
            {
                bundles.Add(e.Current.Key);
            }

            return bundles.ToArray();
        }

        /// <summary>
        /// Indicates whether the requested bundle is currently loaded or in the process of being loaded.
        /// </summary>
        /// <param name="bundle">The bundle path.</param>
        /// <returns>True if the bundle is loaded or in the process of being loaded.</returns>
        public bool BundleIsLoadedOrLoading(string bundle)
        {
            // Reflects the requested state, not the actual one: this is true right after AddBundle
            // before any read starts, and false right after the last RemoveBundle while the bundle
            // is still loaded.
            return desiredBundlesList.ContainsKey(AssetBundleLoader.FixAssetBundlePath(bundle));
        }

        private void ProcessLoadingUnloading()
        {
            LoadQueuedBundles();
            UnloadQueuedBundles();

            // The count is taken before ProcessLoadingBundles removes finished entries, so the
            // average covers every bundle in flight this frame; for two loaders at 1.0 and 0.5 the
            // result is 0.75.
            int loadingCount = loadingBundles.Count;
            float progress = ProcessLoadingBundles();

            bool stillLoading = (loadingBundles.Count > 0);
            if (loadingCount > 0)
            {
                progress = progress / loadingCount;
            }
            else
            {
                // With nothing loading, bundle progress counts as complete.
                progress = 1f;
            }

            sceneLoader.ProcessSceneOperations();

            // Scenes count as loading only while the scene loader reports some, but not all, of
            // them loaded.
            bool scenesLoading = sceneLoader.AnyScenesLoaded && !sceneLoader.AllScenesLoaded;
            float scenesProgress = 1f;
            if (scenesLoading == true)
            {
                scenesProgress = sceneLoader.LoadingProgress;
            }

            // Once every scene is loaded, all bundles held back for scenes become loaded bundles,
            // which makes them visible to GetLoadedBundles and eligible for unloading.
            if (sceneLoader.AllScenesLoaded == true)
            {
                var e = processingScenes.GetEnumerator();
                while (e.MoveNext())
                {
                    loadedBundles.Add(e.Current.Key, e.Current.Value);
                }

                processingScenes.Clear();
            }

            isLoading = (stillLoading == true) || (scenesLoading);

            // Bundle and scene progress are weighted equally; bundles at 0.75 with no scenes
            // pending give (1 + 0.75) * 0.5 = 0.875.
            loadingProgress = (scenesProgress + progress) * 0.5f;
        }

        private void LoadQueuedBundles()
        {
            int count = loadBundles.Count;
            for (int i = 0; i < count; i++)
            {
                string bundle = loadBundles[i];

                Debug.LogFormat("DynamicBundleLoader: Load {0}", bundle);
                AssetBundleLoader loader = new AssetBundleLoader(bundle);
                loader.Load();
                // Dictionary.Add throws on an existing key; RefreshLoadBundlesList only queues
                // paths that are absent from loadingBundles and not already queued.
                loadingBundles.Add(bundle, loader);
            }

            loadBundles.Clear();
        }

        /// <summary>
        /// Paths that are no longer in loadedBundles are skipped silently.
        /// </summary>
        private void UnloadQueuedBundles()
        {
            int count = unloadBundles.Count;
            for (int i = 0; i < count; i++)
            {
                string bundle = unloadBundles[i];

                Debug.LogFormat("DynamicBundleLoader: Unload {0}", bundle);
                AssetBundleLoader loader = null;
                if (loadedBundles.TryGetValue(bundle, out loader) == true)
                {
                    AssetBundle assetBundle = loader.LoadedBundle;
                    // Scenes from a scene bundle are unloaded through the scene loader before the
                    // bundle is unloaded together with all of its loaded objects.
                    if (assetBundle.isStreamedSceneAssetBundle == true)
                    {
                        string[] scenes = assetBundle.GetAllScenePaths();
                        int sceneCount = (scenes != null) ? scenes.Length : 0;
                        for (int j = 0; j < sceneCount; j++)
                        {
                            sceneLoader.UnloadSceneWithName(scenes[j]);
                        }
                    }

                    loader.Unload();
                    loadedBundles.Remove(bundle);
                }
            }

            unloadBundles.Clear();
        }

        /// <summary>
        /// Returns the sum of each loader's Progress; a loader that just finished reports 1, and
        /// one that failed reports 0.
        /// </summary>
        private float ProcessLoadingBundles()
        {
            float progress = 0;

            var e = loadingBundles.GetEnumerator();
            while (e.MoveNext())
            {
                string bundlePath = e.Current.Key;
                AssetBundleLoader loader = e.Current.Value;

                // ProcessLoading moves a finished request's result into the loader and clears the
                // request, so a failed read ends up neither loaded nor loading.
                loader.ProcessLoading();

                progress += loader.Progress;

                if (loader.IsLoadedOrLoading == false)
                {
                    // If we lost track of this bundle during loading, just remove it from the loading bundle list
                    removeList.Add(bundlePath);
                }

                if (loader.IsLoaded == true)
                {
                    removeList.Add(bundlePath);

                    AssetBundle assetBundle = loader.LoadedBundle;
                    if (assetBundle.isStreamedSceneAssetBundle == true)
                    {
                        // If this is a scene bundle, we need to activate the scene
                        string[] scenes = assetBundle.GetAllScenePaths();
                        int sceneCount = (scenes != null) ? scenes.Length : 0;
                        for (int i = 0; i < sceneCount; i++)
                        {
                            sceneLoader.LoadSceneWithName(scenes[i]);
                        }

                        // Scene bundles wait here until the scene loader reports all scenes
                        // loaded.
                        processingScenes.Add(bundlePath, loader);
                    }
                    else
                    {
                        // Not a scene, no processing needed
                        loadedBundles.Add(bundlePath, loader);
                    }
                }
            }

            // Removal is deferred until after the loop because a Dictionary cannot be modified
            // while it is being enumerated.
            for (int i = 0; i < removeList.Count; i++)
            {
                loadingBundles.Remove(removeList[i]);
            }

            removeList.Clear();

            return progress;
        }

        /// <summary>
        /// Runs before ProcessLoadingUnloading each frame, so a bundle added and removed within one
        /// frame never starts loading.
        /// </summary>
        private void RefreshLoadBundlesList()
        {
            // First remove unknown bundles
            int count = loadBundles.Count;
            for (int i = 0; i < count; i++)
            {
                int refCount = 0;
                desiredBundlesList.TryGetValue(loadBundles[i], out refCount);

                if (refCount <= 0)
                {
                    removeList.Add(loadBundles[i]);
                }
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                loadBundles.Remove(removeList[i]);
            }

            removeList.Clear();

            // Now add any that need to be loaded
            var e = desiredBundlesList.GetEnumerator();
            while (e.MoveNext())
            {
                string bundlePath = e.Current.Key;

                // A path is queued only when it appears in no stage at all, which keeps each
                // bundle to a single loader.
                if ((processingScenes.ContainsKey(bundlePath) == false) && (loadingBundles.ContainsKey(bundlePath) == false) && (loadedBundles.ContainsKey(bundlePath) == false) &&
                    (loadBundles.Contains(bundlePath) == false) && (e.Current.Value > 0))
                {
                    Debug.LogFormat("DynamicBundleLoader: Queue load {0}", bundlePath);
                    loadBundles.Add(bundlePath);
                }
            }
        }

        /// <summary>
        /// Bundles still loading or waiting on scenes are never queued here; they are considered
        /// only after they reach loadedBundles.
        /// </summary>
        private void RefreshUnloadBundlesList()
        {
            // First clear unknown bundles
            int count = unloadBundles.Count;
            for (int i = 0; i < count; i++)
            {
                int refCount = 0;
                desiredBundlesList.TryGetValue(unloadBundles[i], out refCount);

                // A bundle that was referenced again before its unload ran keeps its loaded state.
                if (refCount > 0)
                {
                    Debug.LogFormat("DynamicBundleLoader: Cancel unload {0}", unloadBundles[i]);
                    removeList.Add(unloadBundles[i]);
                }
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                unloadBundles.Remove(removeList[i]);
            }

            removeList.Clear();

            // Check for any bundles that no longer are referenced
            var e = loadedBundles.GetEnumerator();
            while (e.MoveNext())
            {
                int refCount = 0;
                desiredBundlesList.TryGetValue(e.Current.Key, out refCount);

                if (refCount <= 0)
                {
                    if (loadedBundles.ContainsKey(e.Current.Key) == true)
                    {
                        Debug.LogFormat("DynamicBundleLoader: Queue unload {0}", e.Current.Key);
                        unloadBundles.Add(e.Current.Key);
                    }
                }
            }
        }

        void Awake()
        {
            // The first instance wins; later instances do not replace it.
            if (bundleLoaderInstance == null)
            {
                bundleLoaderInstance = this;
            }
        }

        void OnDestroy()
        {
            // The check stops a second, unregistered instance from clearing the registered one
            // when it is destroyed.
            if (object.ReferenceEquals(this, bundleLoaderInstance))
            {
                bundleLoaderInstance = null;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Queues are rebuilt before processing, so AddBundle and RemoveBundle calls made since
            // the last frame take effect in this frame.
            RefreshLoadBundlesList();
            RefreshUnloadBundlesList();
            ProcessLoadingUnloading();

            if (isLoading != previousIsLoading)
            {
                if (onIsLoadingChanged != null)
                {
                    onIsLoadingChanged(this, isLoading);
                }
                previousIsLoading = isLoading;
            }

            // Progress is compared exactly, so any change in the combined value raises the event.
            if (loadingProgress != previousProgress)
            {
                if (onLoadingProgressChanged != null)
                {
                    onLoadingProgressChanged(this, loadingProgress);
                }

                previousProgress = loadingProgress;
            }
        }
    }
}
