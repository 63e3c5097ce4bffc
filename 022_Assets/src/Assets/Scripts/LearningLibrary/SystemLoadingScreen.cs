using UnityEngine;

namespace LearningLibrary
{
    public class SystemLoadingScreen : MonoBehaviour
    {
        // Application state that will be shown when it is active.
        private int applicationSplashStateID = -1;
        private int storybookPlaybackStateID = -1;
        private int exercisePlaybackStateID = -1;

        // Gameobject that will contain the loading screen
        [SerializeField] private GameObject loadingScreen;
        [SerializeField] private GameObject overlayLoadingScreen;

        // Cached AppSystem for faster accesss
        private AppSystem.AppSystem application;

        // Flags for if we're changing states or if screens are being loaded.
        private bool isChangingState;
        private bool isShowingOverlayLoading;
        private bool waitingForScreen;

        #region MonoBehaviour
        // Use this for initialization
        void Start()
        {
            application = AppSystem.AppSystem.Application;

            applicationSplashStateID = application.States.UserStates.GetDefaultStateID(AppSystem.UserStates.DefaultStates.ApplicationSplash);
            storybookPlaybackStateID = application.States.UserStates.GetUserStateID("StorybookPlaybackState");
            exercisePlaybackStateID = application.States.UserStates.GetUserStateID("ContentPlaybackState");

            isChangingState = application.States.StateChangeInProgress;
            if (isChangingState)
            {
                int activeStateID = application.States.PeekTopState();
                if (activeStateID == applicationSplashStateID)
                {
                    ShowSystemLoadingScreen();
                }
            }
            else
            {
                HideSystemLoadingScreen();
            }

            // Register to listen for bundle loading events
            var bundleLoader = Screens.DynamicBundleLoader.BundleLoaderInstance;
            bundleLoader.OnIsLoadingChanged += bundleLoader_OnIsLoadingChanged;

            var screenManager = Screens.ScreenManager.Global;
            screenManager.OnWaitingToActivateScreen += ScreenManager_OnWaitingToActivateScreen;
        }

        private void ScreenManager_OnWaitingToActivateScreen(bool waitingToActivateScreen)
        {
            Debug.LogFormat("OnWaitingToActivateScreen: {0}", waitingToActivateScreen);

            if (waitingToActivateScreen)
            {
                ShowSystemOverlayLoadingScreen();
            }
            else
            {
                HideSystemOverlayLoadingScreen();
            }

            waitingForScreen = waitingToActivateScreen;
        }

        private void bundleLoader_OnIsLoadingChanged(Screens.DynamicBundleLoader bundleLoader, bool isLoading)
        {
            // If we are waiting for a screen don't check to show the loading yet.
            if (waitingForScreen)
            {
                return;
            }

            var screenManager = Screens.ScreenManager.Global;
            if (isLoading && screenManager.WaitingToActivateScreen)
            {
                ShowSystemOverlayLoadingScreen();
            }
            else
            {
                HideSystemOverlayLoadingScreen();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // If we're not showing the overlay loading screen yet but there is a state change going on show it if the current state is 
            // StorybookPlayback or ExbersisePlayback.
            if (!isShowingOverlayLoading && application.States.StateChangeInProgress)
            {
                int activeStateID = application.States.PeekTopState();
                bool isPlaybackState = (activeStateID == storybookPlaybackStateID || activeStateID == exercisePlaybackStateID);
                if (isPlaybackState)
                {
                    ShowSystemOverlayLoadingScreen();
                    isShowingOverlayLoading = true;
                }
            }

            // If the system overlay loading screen is being shown and we are no longer changing state hide it.
            if (isShowingOverlayLoading && !application.States.StateChangeInProgress)
            {
                HideSystemOverlayLoadingScreen();
                isShowingOverlayLoading = false;
            }

            // If we're not showing the system loading screen yet but there is a state change going on show it if the current state is the 
            // ApplicationLoading state.
            if (!isChangingState && application.States.StateChangeInProgress)
            {
                int activeStateID = application.States.PeekTopState();
                if (activeStateID == applicationSplashStateID)
                {
                    ShowSystemLoadingScreen();
                    isChangingState = true;
                }
            }

            // If the system loading screen is being shown and we are no longer changing state hide it.
            if (isChangingState && !application.States.StateChangeInProgress)
            {
                HideSystemLoadingScreen();
                isChangingState = false;
            }
        }
        #endregion

        #region Helper Functions
        private void ShowSystemLoadingScreen() 
        {
            Debug.Log("SystemLoadingScreen: Show");
            loadingScreen.SetActive(true);
        }

        private void HideSystemLoadingScreen() 
        {
            Debug.Log("SystemLoadingScreen: Hide");
            loadingScreen.SetActive(false);
        }

        private void ShowSystemOverlayLoadingScreen()
        {
            Debug.Log("SystemOverlayLoadingScreen: Show");
            overlayLoadingScreen.SetActive(true);
        }

        private void HideSystemOverlayLoadingScreen()
        {
            Debug.Log("SystemOverlayLoadingScreen: Hide");
            overlayLoadingScreen.SetActive(false);
        }
        #endregion
    }
}
