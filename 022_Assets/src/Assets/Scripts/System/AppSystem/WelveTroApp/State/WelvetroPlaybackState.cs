/*
 * Plays WelveTro content as a course content state and also serves as its IContentApplication
 * implementation. OnStateEnter hides the system camera and signals that loading has begun.
 * OnStateLoading returns false while work remains, and private flags let a later call pick up
 * where the last one stopped. Its stages run in order: screen setup, backend file preparation,
 * asset bundle loading, additive scene loading from the first bundle, and handing a book asset
 * from the second bundle to the Book object in the loaded scene. OnStateUnloading also returns
 * false until scenes and then bundles are released, and OnStateExit records progress and resets
 * the flags for the next entry.
 */
using BackendAPI;
using WelveTro.Assets;
using LearningLibrary;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using LibraryStats;
using Profiles;
using Screens;
using UnityEngine;

namespace LearningLibrary
{
    /// <summary>
    /// Several IContentApplication members only log or return fixed values, so content calling them
    /// gets no effect beyond the log line.
    /// </summary>
    public class WelvetroPlaybackState : CourseContentState, IContentApplication
    {
        /// <summary>
        /// The user is looked up by name first and registered only when absent, so a second
        /// instance reuses the existing user instead of calling RegisterUser again; the channel is
        /// found or created by the shared static name.
        /// </summary>
        public WelvetroPlaybackState(string sceneOrAssetBundle, bool isScene) : base(sceneOrAssetBundle, isScene)
        {
            welvetroPlaybackStateUser = GaldeVio.Communicator.FindUserByName("WelvetroPlaybackState");

            if (welvetroPlaybackStateUser == null)
            {
                welvetroPlaybackStateUser = GaldeVio.Communicator.RegisterUser("WelvetroPlaybackState", null);
            }

            exerciseLoadingChannel = GaldeVio.Communicator.FindOrCreateChannel(ExerciseLoadingChannel);
        }

        public BookPageLoadTypes BookPageLoadType
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public IContentUserDataStore ContentUserDataStore
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Backed by contentFinishedLoading, which OnStateLoading reads to decide whether to finish
        /// the loading screen and which OnStateExit resets to false.
        /// </summary>
        public bool IsContentFinishedLoading
        {
            get
            {
                return contentFinishedLoading;
            }

            set
            {
                contentFinishedLoading = value;
            }
        }

        public bool IsOverlayShown
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The system camera is switched off before base.OnStateEnter runs, and the profile manager
        /// is fetched for the persistent data path on every entry.
        /// </summary>
        public override void OnStateEnter()
        {
            var application = AppSystem.AppSystem.Application;
            application.ToggleSystemCamera(false);

            exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingShowBack");

            profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);

            base.OnStateEnter();
        }

        /// <summary>
        /// A finish entry and a progression increase are recorded for the current content before
        /// teardown; Content must be set whenever stats exist, because its ID is read.
        /// </summary>
        public override void OnStateExit()
        {
            var contentItem = Content;
            var profileStats = ProfileStats;
            if (profileStats != null)
            {
                profileStats.AddFinishEntry(contentItem.ID);
            }
            var progression = ProfileProgression;
            if (progression != null)
            {
                ContentPlayback.IncreaseContentProgression(progression, contentItem);
                progression = null;
            }

            // Clearing every stage flag makes the next OnStateLoading start again from screen
            // preparation and fresh bundle loaders.
            screenPrepared = false;
            bundleLoadingStarted = false;
            sceneLoadingStarted = false;
            sentLoadingMessage = false;
            contentFinishedLoading = false;
            sceneIsLoaded = false;
            assetBundleIsLoaded = false;

            var application = AppSystem.AppSystem.Application;
            // Restores the camera turned off on enter and the event system turned off before the
            // scenes were loaded.
            application.ToggleSystemCameraAndEventSystem(true);

            // Undoes the registration made during the first loading call.
            ContentApplication.SetImplementation(null);

            base.OnStateExit();
        }

        /// <summary>
        /// A true result means loading is complete, and a false result means either try again or a
        /// failure that has already called CancelStateLoading. Each stage is guarded by a flag, so
        /// it runs once across the repeated calls.
        /// </summary>
        public override bool OnStateLoading()
        {
            if (!base.OnStateLoading())
            {
                return false;
            }

            // The screen switch and the implementation registration happen only on the first call
            // after entry or cancel.
            if (screenPrepared == false)
            {
                screenPrepared = true;
                ContentApplication.SetImplementation(this);
                var screenManager = ScreenManager.Global;
                screenManager.SetActiveScreen("screen_ContentPlayback");

                // sentLoadingMessage keeps LoadingStarted from being broadcast twice; it is
                // cleared once FinishLoading is called near the end.
                if (sentLoadingMessage == false)
                {
                    exerciseLoadingChannel.Broadcast(welvetroPlaybackStateUser, "LoadingStarted");
                    sentLoadingMessage = true;
                }
            }

            bool backendFileError = false;
            // A false result ends this call without cancelling, so the next call asks again; only
            // a set error flag cancels loading.
            if (!PrepareBackendFiles(out backendFileError))
            {
                return false;
            }

            if (backendFileError)
            {
                Debug.LogError("Couldn't prepare files from backend.");
                CancelStateLoading();
                return false;
            }

            // Bundle loading is started once. The first asset file is always the main bundle, and
            // any further files become resource bundles.
            if (bundleLoadingStarted == false)
            {
                // Only two files expected. One containing the Book and one containing needed resources such as element sprites.
                var contentAssetFiles = Content.GetAssetFiles();
                // Content with no asset files cannot be played, so loading is cancelled.
                if (contentAssetFiles == null || contentAssetFiles.Length == 0)
                {
                    CancelStateLoading();
                    Debug.LogErrorFormat("No assets for WelveTro {0} content.", Content.ID);
                    return false;
                }

                string cachedAssetFilePath = string.Empty;
                // The main bundle must already be in the cache; if it is not, loading is cancelled
                // rather than downloaded here.
                if (ContentPlayback.GetAssetFilePath(contentAssetFiles[0], out cachedAssetFilePath))
                {
                    mainBundleLoader = new AssetBundleLoader(cachedAssetFilePath);
                    mainBundleLoader.Load();
                }
                else
                {
                    CancelStateLoading();
                    Debug.LogErrorFormat("No asset file {0} for WelveTro {1} in cache.", contentAssetFiles[0], Content.ID);
                    return false;
                }

                // Try to load other files as well if they exist.
                if (contentAssetFiles.Length > 1)
                {
                    // Only a warning is logged: loaders are still made for every extra file, but
                    // only the one at index 0 is used when the book is loaded.
                    if (contentAssetFiles.Length > 2)
                    {
                        Debug.LogWarningFormat("More than two assets for WelveTro {0}. Currently only one resource bundle is supported.", Content.ID);
                    }

                    // For example, three asset files give two resource loaders, holding files 1
                    // and 2 at slots 0 and 1.
                    var numberOfResourceBundles = contentAssetFiles.Length - 1;
                    resourceBundleLoaders = new AssetBundleLoader[numberOfResourceBundles];
                    for (int resourceBundleIndex = 0; resourceBundleIndex < numberOfResourceBundles; resourceBundleIndex++)
                    {
                        var resourceAssetFile = contentAssetFiles[resourceBundleIndex + 1];
                        string resourceCachedAssetFilePath = string.Empty;
                        // A resource file missing from the cache leaves its slot null without
                        // cancelling; polling skips null slots, but a null slot 0 cancels loading
                        // after the scenes have loaded.
                        if (ContentPlayback.GetAssetFilePath(resourceAssetFile, out resourceCachedAssetFilePath))
                        {
                            resourceBundleLoaders[resourceBundleIndex] = new AssetBundleLoader(resourceCachedAssetFilePath);
                            resourceBundleLoaders[resourceBundleIndex].Load();
                        }
                    }
                }

                bundleLoadingStarted = true;
            }

            // bundlesLoaded stays true only if every non-null loader already reports IsLoaded;
            // each unfinished loader gets one ProcessLoading step per call.
            var bundlesLoaded = false;
            if (bundleLoadingStarted)
            {
                bundlesLoaded = true;
                if (mainBundleLoader != null && mainBundleLoader.IsLoaded == false)
                {
                    mainBundleLoader.ProcessLoading();
                    bundlesLoaded = false;
                }

                var numberOfResourceBundles = resourceBundleLoaders != null ? resourceBundleLoaders.Length : 0;
                for (int resourceBundleIndex = 0; resourceBundleIndex < numberOfResourceBundles; resourceBundleIndex++)
                {
                    var resourceLoader = resourceBundleLoaders[resourceBundleIndex];
                    if (resourceLoader != null && resourceLoader.IsLoaded == false)
                    {
                        resourceLoader.ProcessLoading();
                        bundlesLoaded = false;
                    }
                }
                if (!bundlesLoaded)
                {
                    return false;
                }
            }

            // Scene loading begins once, on the first call where all bundles are loaded.
            if (bundlesLoaded && !sceneLoadingStarted)
            {
                sceneLoadingStarted = true;

                var mainBundle = mainBundleLoader.LoadedBundle;
                // Scenes can be loaded only from a streamed scene bundle, so a main bundle of any
                // other kind cancels loading.
                if (mainBundle == null || mainBundle.isStreamedSceneAssetBundle == false)
                {
                    CancelStateLoading();
                    Debug.LogError("WelveTro: Expected first bundle to be streaming scene asset bundle, but it's not.");
                    return false;
                }

                var appSystem = AppSystem.AppSystem.Application;
                // The system event system is off while the book scenes are active, and OnStateExit
                // turns it back on.
                appSystem.ToggleSystemEventSystem(false);

                AppSystem.SceneLoadUtility.LoadScenesFromAssetBundle(mainBundle, bookSceneLoader);

                // This flag tells OnStateUnloading that the bundles must be unloaded.
                assetBundleIsLoaded = true;
            }

            // Each call advances the pending additive scene operations and waits until all have
            // finished.
            if (sceneLoadingStarted && !bookSceneLoader.AllScenesLoaded)
            {
                bookSceneLoader.ProcessSceneOperations();
                return false;
            }

            // With no resource bundle, book loading is skipped, but the scene is still marked as
            // loaded.
            if (sceneLoadingStarted && bookSceneLoader.AllScenesLoaded)
            {
                var numberOfResourceBundles = resourceBundleLoaders != null ? resourceBundleLoaders.Length : 0;
                if (numberOfResourceBundles > 0)
                {
                    var resourceBundleLoader = resourceBundleLoaders[0];
                    if (resourceBundleLoader == null)
                    {
                        CancelStateLoading();
                        Debug.LogError("WelveTro: Resource bundle loader is null.");
                        return false;
                    }

                    var resourceBundle = resourceBundleLoader.LoadedBundle;
                    if (resourceBundle == null)
                    {
                        CancelStateLoading();
                        Debug.LogError("WelveTro: Resource bundle is null.");
                        return false;
                    }

                    Debug.LogFormat("Loading WelveTro assets from: {0}", resourceBundle.name);
                    // AssetLoader is pointed at the resource bundle before the book is loaded.
                    AssetLoader.SetAssetBundle(resourceBundle);

                    BookAsset[] bookAssetReferences = resourceBundle.LoadAllAssets<BookAsset>();
                    if (bookAssetReferences == null || bookAssetReferences.Length == 0)
                    {
                        CancelStateLoading();
                        Debug.LogError("WelveTro: Couldn't find book asset.");
                        return false;
                    }

                    // If the bundle holds several BookAsset objects, only the first one returned
                    // is used.
                    var bookAssetReference = bookAssetReferences[0];
                    Debug.LogFormat("Found book asset: {0}", bookAssetReference.DisplayName);

                    // FindObjectOfType finds only an active Book, which here is expected to come
                    // from the scenes just loaded.
                    var book = Object.FindObjectOfType<WelveTro.Books.Book>();
                    if (book == null)
                    {
                        CancelStateLoading();
                        Debug.LogError("WelveTro: Couldn't find book object.");
                        return false;
                    }

                    book.Load(bookAssetReference);
                }

                // sceneIsLoaded makes OnStateUnloading request UnloadAllScenes.
                sceneIsLoaded = true;
            }

            // Indicates that the implementation is now ready to be opened.
            ContentApplication.IsContentFinishedLoading = true;

            // When IsContentFinishedLoading has not been set, true is still returned, but the
            // loading message stays pending and FinishLoading is not called.
            if (sentLoadingMessage && contentFinishedLoading)
            {
                loadingScreenController.FinishLoading();
                sentLoadingMessage = false;
            }

            return true;
        }

        /// <summary>
        /// Scenes are unloaded before bundles. Each stage returns false until it is done, and
        /// base.OnStateUnloading runs only at the end.
        /// </summary>
        public override bool OnStateUnloading()
        {
            if (bookSceneLoader != null && bookSceneLoader.AnyScenesLoaded)
            {
                // UnloadAllScenes is requested once; later calls only process scene operations
                // until AnyScenesLoaded turns false.
                if (sceneIsLoaded)
                {
                    bookSceneLoader.UnloadAllScenes();
                    sceneIsLoaded = false;
                }

                bookSceneLoader.ProcessSceneOperations();
                return false;
            }

            var numberOfResourceBundles = resourceBundleLoaders != null ? resourceBundleLoaders.Length : 0;
            // Unload is requested once for each loader that is loaded or loading, and the flag
            // stops the request from being repeated.
            if (assetBundleIsLoaded)
            {
                if (mainBundleLoader != null && mainBundleLoader.IsLoadedOrLoading)
                {
                    mainBundleLoader.Unload();
                }

                for (int resourceBundleIndex = 0; resourceBundleIndex < numberOfResourceBundles; resourceBundleIndex++)
                {
                    var resourceLoader = resourceBundleLoaders[resourceBundleIndex];
                    if (resourceLoader != null && resourceLoader.IsLoadedOrLoading)
                    {
                        resourceLoader.Unload();
                    }
                }

                assetBundleIsLoaded = false;
            }

            // Here bundlesLoaded means some loader is still loaded or loading; while it is true,
            // the loaders are processed and the method keeps returning false.
            var bundlesLoaded = false;
            if (mainBundleLoader != null && mainBundleLoader.IsLoadedOrLoading)
            {
                mainBundleLoader.ProcessLoading();
                bundlesLoaded = true;
            }

            for (int resourceBundleIndex = 0; resourceBundleIndex < numberOfResourceBundles; resourceBundleIndex++)
            {
                var resourceLoader = resourceBundleLoaders[resourceBundleIndex];
                if (resourceLoader != null && resourceLoader.IsLoadedOrLoading)
                {
                    resourceLoader.ProcessLoading();
                    bundlesLoaded = true;
                }
            }
            if (bundlesLoaded)
            {
                return false;
            }

            // Remove references on our end as well.
            mainBundleLoader = null;
            // Dropping the loaders means a later loading pass builds new ones instead of reusing
            // unloaded ones.
            resourceBundleLoaders = null;

            return base.OnStateUnloading();
        }

        /// <summary>
        /// Unity reports the Android back button as KeyCode.Escape, so a back press also leaves the
        /// content through ContentPlayback.ExitContent.
        /// </summary>
        public override void OnStateUpdate()
        {
            base.OnStateUpdate();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.LogWarningFormat("WelvetroPlayback: Exiting because of user pressing back");
                ContentPlayback.ExitContent();
                return;
            }
        }

        /// <summary>
        /// Only the three stage flags are reset, so the next loading attempt redoes screen setup,
        /// bundle loading and scene loading; flags such as assetBundleIsLoaded keep their values
        /// for OnStateUnloading.
        /// </summary>
        public override void OnStateCancel()
        {
            base.OnStateCancel();

            screenPrepared = false;
            bundleLoadingStarted = false;
            sceneLoadingStarted = false;
        }

        /// <summary>
        /// Returns the key wrapped in braces, because doubled braces are escapes in string.Format;
        /// for example, "title" becomes "{title}".
        /// </summary>
        public string GetLocalizatedText(string key)
        {
            Debug.LogFormat("Welvetro: GetLocalizatedText({0})", key);
            return string.Format("{{{0}}}", key);
        }

        /// <summary>
        /// The two parts are joined with a forward slash; for example, "saves/a.json" becomes the
        /// persistent data path followed by "/saves/a.json". A leading slash in filePath is not
        /// removed.
        /// </summary>
        public string GetPersistentDataPath(string filePath)
        {
            var persistentDataPath = string.Format("{0}/{1}", Application.persistentDataPath, filePath);
            return persistentDataPath;
        }

        public void ReportFinished()
        {
            throw new System.NotImplementedException();
        }

        public void ReportProgress(int progress, int maxProgress)
        {
            throw new System.NotImplementedException();
        }

        public void ReportRestart()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Always returns false, which matches IsOverlayShown always reporting false.
        /// </summary>
        public bool ShowOverlay()
        {
            Debug.LogFormat("Welvetro: ShowOverlay()");
            return false;
        }

        public bool HideOverlay()
        {
            Debug.LogFormat("Welvetro: HideOverlay()");
            return false;
        }

        public void ReportPerformance(float performance)
        {
            Debug.LogFormat("Storybook: ReportPerformance({0})", performance);
        }

        public void ReportFailure()
        {
            throw new System.NotSupportedException();
        }

        public void ReportSuccessful()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// All instances share this channel name through FindOrCreateChannel.
        /// </summary>
        static readonly string ExerciseLoadingChannel = "Application.ExerciseLoadingChannel";

        /// <summary>
        /// Holds the loader for asset file 0, which must contain the streamed book scene.
        /// </summary>
        private AssetBundleLoader mainBundleLoader = null;
        /// <summary>
        /// Holds one slot for each asset file after the first; a slot is null when that file was
        /// not in the cache.
        /// </summary>
        private AssetBundleLoader[] resourceBundleLoaders = null;

        /// <summary>
        /// These flags record how far loading or unloading has got between calls; OnStateExit
        /// clears all of them, and OnStateCancel clears only the first three.
        /// </summary>
        private bool screenPrepared = false;
        private bool bundleLoadingStarted = false;
        private bool sceneLoadingStarted = false;
        private bool contentFinishedLoading = false;
        private bool sceneIsLoaded = false;
        private bool assetBundleIsLoaded = false;

        private GaldeVio.ComChannel exerciseLoadingChannel = null;
        bool sentLoadingMessage = false;
        private GaldeVio.ComUser welvetroPlaybackStateUser = null;

        /// <summary>
        /// Created once for each instance and reused every time the state is entered.
        /// </summary>
        private AdditiveSceneLoader bookSceneLoader = new AdditiveSceneLoader();
        private ProfilesManager profileManager = null;
    }
}
