/*
 * Runs a piece of learning content as an app state. It loads the content's asset bundles, loads
 * their scenes additively, registers itself as the content's ContentApplication and
 * ExaminationResults, and collects what the content reports. OnStateLoading and OnStateUnloading
 * are called repeatedly and return false until their step-by-step work is done, with boolean flags
 * recording which steps have already run so that each runs once. Loading prepares backend files,
 * starts one bundle loader per asset file, pumps the loaders to completion and then loads scenes.
 * Unloading works in reverse, scenes before bundles. OnStateExit logs the reported totals, records
 * finish and progression in the profile, and restores the camera and event system.
 */
using CalmScript;
using LearningLibrary;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using LibraryStats;
using Screens;
using System;
using System.IO;
using UnityEngine;

namespace LearningLibrary
{
    public class ContentPlaybackState : CourseContentState, IContentApplication, IExaminationResults
    {
        public ContentPlaybackState(string bundleOrSceneName, bool isScene) : base(bundleOrSceneName, isScene)
        {
        }

        public BookPageLoadTypes BookPageLoadType
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public IContentUserDataStore ContentUserDataStore
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The content sets this once it has finished loading; OnStateUpdate then closes the
        /// loading screen.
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
                return overlayIsShown;
            }
        }

        /// <summary>
        /// Called repeatedly until it returns true. Each call advances as far as it can, and
        /// returns false while waiting on the base state, backend files, bundle loading or scene
        /// loading, or after cancelling.
        /// </summary>
        public override bool OnStateLoading()
        {
            if (!base.OnStateLoading())
            {
                return false;
            }

            // The screen switch and the loading messages happen once per load. screenPrepared is
            // cleared again on exit and cancel; sentLoadingMessage is cleared on exit or when the
            // loading screen is finished.
            if (screenPrepared == false)
            {
                screenPrepared = true;

                var screenManager = ScreenManager.Global;
                screenManager.SetActiveScreen("screen_ContentPlayback");

				if (sentLoadingMessage == false)
				{
                    exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingStarted");
                    // The loading screen starts with zero counts and zero progress.
                    exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingCount", 0, 0);
                    exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingProgress", 0f);
                    sentLoadingMessage = true;
				}
            }

            bool backendFileError = false;
            // A false return ends this call so the next call retries. A true return with the error
            // flag set cancels loading instead.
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

            // Loaders are created only on the first call that gets this far; later calls go
            // straight to polling them.
            if (bundleLoadersStarted == false)
            {
                // Even if some of the assets are not used they should be sent to app so they can be preloaded.
                // Because of that all assets are loaded.
                var contentAssetFiles = Content.GetAssetFiles();
                var numberOfLoaders = contentAssetFiles != null ? contentAssetFiles.Length : 0;

                // Content with no asset files cannot be played, so loading is cancelled here.
                if (numberOfLoaders == 0)
                {
                    CancelStateLoading();
                    Debug.LogErrorFormat("ContentPlayback: Content with ID {0} doesn't have any assets files.", Content.ID);
                    return false;
                }

                // If a later asset file has no cached path, loading is cancelled with this array
                // only partly filled; the polling and unloading loops skip its null entries.
                assetBundleLoaders = new AssetBundleLoader[numberOfLoaders];
                bundleLoadersStarted = true;

                for (int bundleIndex = 0; bundleIndex < numberOfLoaders; bundleIndex++)
                {
                    string cachedAssetFilePath = string.Empty;
                    if (ContentPlayback.GetAssetFilePath(contentAssetFiles[bundleIndex], out cachedAssetFilePath))
                    {
                        var bundleLoader = new AssetBundleLoader(cachedAssetFilePath);
                        // Each loader's Load is called as it is created, and later calls poll its
                        // progress.
                        bundleLoader.Load();

                        assetBundleLoaders[bundleIndex] = bundleLoader;
                    }
                    else
                    {
                        CancelStateLoading();
                        Debug.LogErrorFormat("Couldn't find asset file for content asset file {0}", contentAssetFiles[bundleIndex].ID);
                        return false;
                    }
                }
            }

            bool scenesLoaded = false;
            if (bundleLoadersStarted)
            {
                // Each unfinished loader is pumped once per call, and the call returns false until
                // a pass finds all of them loaded.
                var loadedAll = true;
                var numberOfLoaders = assetBundleLoaders != null ? assetBundleLoaders.Length : 0;
                for (int bundleIndex = 0; bundleIndex < numberOfLoaders; bundleIndex++)
                {
                    var loader = assetBundleLoaders[bundleIndex];
                    if (loader == null)
                    {
                        continue;
                    }
                    if (loader.IsLoaded == false)
                    {
                        loader.ProcessLoading();
                        loadedAll = false;
                    }
                }
                if (loadedAll)
                {
                    scenesLoaded = true;
                }
                else
                {
                    return false;
                }
            }

            // Runs once: the local flag says all bundles are loaded, and the field says scene
            // loading has not yet started.
            if (scenesLoaded && !this.scenesLoaded)
            {
                // Registers this instance as the content's application and exam-results target
                // before its scenes load; OnStateExit sets both back to null.
                LibraryContent.ContentApplication.SetImplementation(this);
                ExaminationResults.SetExaminationResults(this);

                var appSystem = AppSystem.AppSystem.Application;
                // Turns off the system event system and removes the MainCamera tag from the
                // current main camera, so Camera.main no longer returns it while content runs.
                // OnStateExit restores the tag and turns the system camera and event system back
                // on.
                appSystem.ToggleSystemEventSystem(false);
                previousMainCamera = Camera.main;
                if (previousMainCamera != null)
                {
                    previousMainCamera.gameObject.tag = "Untagged";
                }

                foreach (var loader in this.assetBundleLoaders)
                {
                    if (loader == null)
                    {
                        continue;
                    }

                    // Each loaded bundle's scenes are queued on the shared contentSceneLoader,
                    // which the next step pumps.
                    AppSystem.SceneLoadUtility.LoadScenesFromAssetBundle(loader.LoadedBundle, contentSceneLoader);
                }

                this.scenesLoaded = true;
            }

            // Scene operations are pumped once per call until AllScenesLoaded reports true.
            if (this.scenesLoaded && !contentSceneLoader.AllScenesLoaded)
            {
                contentSceneLoader.ProcessSceneOperations();
                return false;
            }

            // True only once bundle loaders have been started and all scenes have been loaded.
            return this.scenesLoaded && this.bundleLoadersStarted;
        }

        /// <summary>
        /// Switches off the system camera and resets the reported results for a new run.
        /// maxProgress starts at 1, and these values are what OnStateExit logs.
        /// </summary>
        public override void OnStateEnter()
        {
            base.OnStateEnter();

            exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingShowBack");

            var application = AppSystem.AppSystem.Application;
            application.ToggleSystemCamera(false);

            performance = 0f;
            maxProgress = 1;
            achievedProgress = 0;
            successCount = 0;
            failureCount = 0;
        }

        public override void OnStateUpdate()
        {
            base.OnStateUpdate();

            // Once the content says it has finished loading, the loading screen is closed;
            // clearing the flag keeps this from repeating.
            if (sentLoadingMessage && contentFinishedLoading)
            {
                loadingScreenController.FinishLoading();
                sentLoadingMessage = false;
            }

            // Running without any loaders leads straight to ExitContent.
            if (assetBundleLoaders == null || assetBundleLoaders.Length == 0)
            {
                Debug.LogWarningFormat("ContentPlayback: Exiting because there's no assets.");
                ContentPlayback.ExitContent();
                return;
            }

            // In Unity, the Android back button arrives as Escape, so back also exits the content.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.LogWarningFormat("ContentPlayback: Exiting because of user pressing back");
                ContentPlayback.ExitContent();
                return;
            }
        }

        /// <summary>
        /// Called repeatedly, it tears down in reverse order of loading: scenes are unloaded and
        /// waited on, then bundles are unloaded and waited on, and only then does the base state
        /// unload.
        /// </summary>
        public override bool OnStateUnloading()
        {
            // Unload scenes if loaded.
            if (scenesLoaded)
            {
                contentSceneLoader.UnloadAllScenes();
                scenesLoaded = false;
            }

            if (!scenesLoaded && contentSceneLoader.AnyScenesLoaded)
            {
                // Wait until scenes have unloaded.
                contentSceneLoader.ProcessSceneOperations();
                return false;
            }

            if (bundleLoadersStarted)
            {
                // Start unloading of assetbundles.
                UnloadAssetBundles();
                // Clearing the flag makes UnloadAssetBundles run once; later calls only poll.
                bundleLoadersStarted = false;
            }

            if (ProcessUnloadingAssetBundles())
            {
                // Wait until all the assetbundles are unloaded.
                return false;
            }

            return base.OnStateUnloading();
        }

        /// <summary>
        /// Resets the loading flags, drops the loaders, logs the run's results, and writes finish
        /// and progression data to the profile. It then clears the content registrations, restores
        /// the camera tag and the system camera and event system, and unloads unused assets.
        /// </summary>
        public override void OnStateExit()
        {
            var contentItem = Content;

            sentLoadingMessage = false;

            screenPrepared = false;

            base.OnStateExit();

            assetBundleLoaders = null;

            // Report successfulness rating of whole exercise.
            float successfulness = 1f;
            // Example: 3 successes and 1 failure give 3 / 4 = 0.75, which is logged as 75%. With
            // no reports at all, the rating stays 1 and no division by zero occurs.
            if (failureCount > 0 || successCount > 0)
            {
                successfulness = successCount / (float)(failureCount + successCount);
            }

            Debug.LogFormat(" Player failed {0} times and succeeded {1} times ({2}%).", failureCount, successCount, successfulness * 100);
            Debug.LogFormat(" Player progressed {0} / {1} with performance rating of {2}.", achievedProgress, maxProgress, performance);

            // A finish entry and a progression increase are recorded only when the profile
            // provides stats or progression.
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

            ContentApplication.SetImplementation(null);
            ExaminationResults.SetExaminationResults(null);

            // Restore the main camera tag.
            if (previousMainCamera != null)
            {
                previousMainCamera.gameObject.tag = "MainCamera";
                previousMainCamera = null;
            }

            var appSystem = AppSystem.AppSystem.Application;
            // Turns the system camera and event system back on after OnStateLoading and
            // OnStateEnter turned them off.
            appSystem.ToggleSystemCameraAndEventSystem(true);

            ScriptManager.UnloadDestroyed();

            // Make sure all unused assets are unloaded properly.
            Resources.UnloadUnusedAssets();
        }

        public override void OnStateCancel()
        {
            base.OnStateCancel();

            // Clearing screenPrepared lets a later load switch the screen and send loading
            // messages again.
            screenPrepared = false;
        }

        /// <summary>
        /// Logs the key and returns it unchanged; no lookup is made.
        /// </summary>
        public string GetLocalizatedText(string key)
        {
            Debug.LogFormat("ContentPlaybackState.GetLocalizedText({0})", key);
            return key;
        }

        /// <summary>
        /// Example: "saves/state.json" becomes that path under Application.persistentDataPath. As
        /// with Path.Combine in general, an absolute filePath is returned as it is.
        /// </summary>
        public string GetPersistentDataPath(string filePath)
        {
            return Path.Combine(Application.persistentDataPath, filePath);
        }

        /// <summary>
        /// Only logs and returns false; overlay state is not changed, so IsOverlayShown keeps its
        /// initial true.
        /// </summary>
        public bool HideOverlay()
        {
            Debug.Log("ContentPlaybackState.HideOverlay()");
            return false;
        }

        /// <summary>
        /// The content ending itself takes the same exit path as the back button.
        /// </summary>
        public void ReportFinished()
        {
            ContentPlayback.ExitContent();
        }

        public void ReportPerformance(float performance)
        {
            Debug.LogFormat("ContentPlaybackState.ReportPerformance({0})", performance);
            this.performance = performance;
        }
        
        /// <summary>
        /// Overwrites rather than accumulates, so only the latest values are logged on exit.
        /// </summary>
        public void ReportProgress(int progress, int maxProgress)
        {
            Debug.LogFormat("ContentPlaybackState.ReportProgress({0}, {1})", progress, maxProgress);
            this.achievedProgress = progress;
            this.maxProgress = maxProgress;
        }

        /// <summary>
        /// Clears counts, progress and performance for a fresh attempt, but keeps maxProgress from
        /// the last ReportProgress.
        /// </summary>
        public void ReportRestart()
        {
            Debug.Log("ContentPlaybackState.ReportRestart()");
            achievedProgress = 0;
            performance = 0f;
            failureCount = 0;
            successCount = 0;
        }

        public bool ShowOverlay()
        {
            Debug.Log("ContentPlaybackState.ShowOverlay()");
            return false;
        }

        /// <summary>
        /// Adds an incorrect entry to the profile stats when they exist, and counts toward the
        /// success rating computed in OnStateExit.
        /// </summary>
        public void ReportFailure()
        {
            var contentItem = Content;

            var profileStats = ProfileStats;
            if (profileStats != null)
            {
                profileStats.AddIncorrectEntry(contentItem.ID);
            }

            failureCount++;

            Debug.LogFormat("ContentPlaybackState failureCount = {0}", failureCount);
        }

        /// <summary>
        /// Adds a correct entry to the profile stats when they exist, and counts toward the success
        /// rating computed in OnStateExit.
        /// </summary>
        public void ReportSuccessful()
        {
            var contentItem = Content;

            var profileStats = ProfileStats;
            if (profileStats != null)
            {
                profileStats.AddCorrectEntry(contentItem.ID);
            }

            successCount++;

            Debug.LogFormat("ContentPlaybackState successCount = {0}", successCount);
        }

        /// <summary>
        /// Starts unloading every loader that is loaded or still loading, skipping null entries
        /// from a cancelled load. Completion is awaited through ProcessUnloadingAssetBundles.
        /// </summary>
        void UnloadAssetBundles()
        {
            var numberOfLoaders = assetBundleLoaders != null ? assetBundleLoaders.Length : 0;
            for (int bundleIndex = 0; bundleIndex < numberOfLoaders; bundleIndex++)
            {
                var bundleLoader = assetBundleLoaders[bundleIndex];
                if (bundleLoader == null)
                {
                    continue;
                }
                if (bundleLoader.IsLoadedOrLoading)
                {
                    bundleLoader.Unload();
                }
            }
        }

        /// <summary>
        /// Returns true while any loader is still loaded or loading, pumping each such loader once
        /// per call. OnStateUnloading keeps returning false until this returns false.
        /// </summary>
        bool ProcessUnloadingAssetBundles()
        {
            var hasLoaders = false;
            var numberOfLoaders = assetBundleLoaders != null ? assetBundleLoaders.Length : 0;
            for (int bundleIndex = 0; bundleIndex < numberOfLoaders; bundleIndex++)
            {
                var bundleLoader = assetBundleLoaders[bundleIndex];
                if (bundleLoader == null)
                {
                    continue;
                }
                if (bundleLoader.IsLoadedOrLoading)
                {
                    bundleLoader.ProcessLoading();
                    hasLoaders = true;
                }
            }

            return hasLoaders;
        }

        public void ReportAnswer(string questionID, int answerID)
        {
            Debug.LogFormat("ReportAnswer: {0} {1}", questionID, answerID);
            Debug.LogWarning("Individual answer reporting not yet supported.");
        }

        /// <summary>
        /// Exam results go to the profile progression and are dropped with an error when there is
        /// none. Only the answers array is passed to ContentPlayback.ReportExamResults, with null
        /// replaced by an empty array.
        /// </summary>
        public void ReportAnswers(string[] questions, int[] answers)
        {
            var contentItem = Content;
            var progression = ProfileProgression;
            if (progression == null)
            {
                Debug.LogError("Not reporting exam results. No profile progression available.");
                return;
            }

            // Possible that these are null, e.g. person didn't answer any questions.
            answers = answers != null ? answers : new int[0];

            ContentPlayback.ReportExamResults(progression, contentItem, answers);
        }

        /// <summary>
        /// One loader per content asset file, in the same order; null before loading starts and
        /// after exit.
        /// </summary>
        AssetBundleLoader[] assetBundleLoaders = null;
        /// <summary>
        /// Created once with the state and reused for every load and unload.
        /// </summary>
        AdditiveSceneLoader contentSceneLoader = new AdditiveSceneLoader();

        bool screenPrepared = false;
        bool bundleLoadersStarted = false;
        bool scenesLoaded = false;
        bool contentFinishedLoading = false;
        bool overlayIsShown = true;

        /// <summary>
        /// True from the first loading broadcast until the loading screen is finished or the state
        /// exits.
        /// </summary>
        bool sentLoadingMessage = false;

        /// <summary>
        /// The camera untagged during loading, kept so that its MainCamera tag can be restored on
        /// exit.
        /// </summary>
        Camera previousMainCamera = null;

        float performance;
        int maxProgress = 1;
        int achievedProgress = 0;
        int successCount = 0;
        int failureCount = 0;
    }
}
