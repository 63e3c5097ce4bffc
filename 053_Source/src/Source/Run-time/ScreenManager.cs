using UnityEngine;

namespace Screens
{

    /// <summary>
    /// Manages navigation between screens.
    /// </summary>
    /// <remarks>
    /// Handles loading of asset bundles required for each screen.
    /// </remarks>
    public class ScreenManager
    {
        public delegate void WaitingToActivateScreenCallback(bool waitingToActivateScreen);
        
        /// <summary>
        /// Created lazily by Global; a plain object, not a component.
        /// </summary>
        private static ScreenManager instance;

        private ScreenRegister register = new ScreenRegister();
        private ScreenStack stack = new ScreenStack();
        private ScreenActivationTracker activationTracker = new ScreenActivationTracker();

        private IScreen currentActiveScreen = null;
        /// <summary>
        /// Empty when no load-then-activate request is pending. The loading-finished handler
        /// activates only when this holds an ID.
        /// </summary>
        private string loadAndActivateScreen = string.Empty;
        /// <summary>
        /// Starts with an empty handler so it is never null and can be invoked without a check.
        /// </summary>
        private WaitingToActivateScreenCallback onWaitingToActivateScreen = delegate(bool waitingToActivateScreen) { };

        private bool waitingToActivateScreen = false;
        /// <summary>
        /// Bundles this manager holds references for. Each reference is removed once, either when a
        /// newer request replaces it or when loading ends.
        /// </summary>
        private string[] loadAndActivateBundles = null;
        private object loadAndActivateParameter = null;
        private bool loadAndActivatePushToStack = false;

        /// <summary>
        /// Global screen manager instance.
        /// </summary>
        public static ScreenManager Global
        {
            get
            {
                if (instance == null)
                {
                    instance = new ScreenManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Screen register object.
        /// </summary>
        /// <remarks>
        /// Used to manage screen implementations and asset bundle loading.
        /// </remarks>
        public ScreenRegister Register
        {
            get
            {
                return register;
            }
        }

        /// <summary>
        /// Screen stack object.
        /// </summary>
        /// <remarks>
        /// Used to manage backward and forward navigation paths.
        /// </remarks>
        public ScreenStack Stack
        {
            get
            {
                return stack;
            }
        }

        /// <summary>
        /// Screen activation state tracker object.
        /// </summary>
        /// <remarks>
        /// Used to associate the active screen with a given activation state.
        /// </remarks>
        public ScreenActivationTracker ScreenActivation
        {
            get
            {
                return activationTracker;
            }
        }

        /// <summary>
        /// Retrieve an implementation for the current active screen.
        /// </summary>
        public IScreen CurrentActiveScreen
        {
            get
            {
                return currentActiveScreen;
            }
        }

        /// <summary>
        /// Indicates if a screen activation request is waiting to finish.
        /// </summary>
        public bool WaitingToActivateScreen
        {
            get
            {
                return waitingToActivateScreen;
            }
        }

        /// <summary>
        /// Notifies when the manager begins waiting for an activation to complete or finishes.
        /// </summary>
        public event WaitingToActivateScreenCallback OnWaitingToActivateScreen
        {
            add
            {
                onWaitingToActivateScreen += value;
            }

            remove
            {
                onWaitingToActivateScreen -= value;
            }
        }

        /// <summary>
        /// Activate a previously registered screen.
        /// </summary>
        /// <remarks>
        /// This should be used to navigate to different screens within the same
        /// asset bundle that was already previously loaded.
        /// If the screen is already loaded this method will switch to the screen immediately.
        /// </remarks>
        /// <param name="screenID">The screen ID to load.</param>
        public void SetActiveScreen(string screenID)
        {
            SetActiveScreen(screenID, null);
        }

        /// <summary>
        /// Same as SetActiveScreen(string) but passes an optional parameter to the screen.
        /// </summary>
        /// <param name="screenID">The screen ID to load.</param>
        /// <param name="optionalParameter">Optional parameter to pass to the screen.</param>
        public void SetActiveScreen(string screenID, object optionalParameter)
        {
            ActivateScreenWithID(screenID, optionalParameter, true);
        }

        /// <summary>
        /// Replace the current screen with a previously inactive or new screen.
        /// </summary>
        /// <remarks>
        /// This should be used to navigate to screens in different asset bundles.
        /// </remarks>
        /// <param name="bundle">The bundle path to load.</param>
        /// <param name="screenID">The screen ID to activate once loaded.</param>
        public void LoadScreen(string bundle, string screenID)
        {
            string[] bundles = new string[] { bundle };
            LoadAndActivateScreenWithID(bundles, screenID, null, true);
        }

        /// <summary>
        /// Same as LoadScreen(string, string) but passes an optional parameter to the screen.
        /// </summary>
        /// <param name="bundle">The bundle path to load.</param>
        /// <param name="screenID">The screen ID to activate once loaded.</param>
        /// <param name="optionalParameter">Optional parameter to pass to the screen.</param>
        public void LoadScreen(string bundle, string screenID, object optionalParameter)
        {
            string[] bundles = new string[] { bundle };
            LoadAndActivateScreenWithID(bundles, screenID, optionalParameter, true);
        }

        /// <summary>
        /// Return to the previous screen in the stack.
        /// </summary>
        public void SetPreviousScreen()
        {
            // A null or empty ID means there is nothing to go back to.
            string screenID = Stack.Peek();
            if (string.IsNullOrEmpty(screenID))
            {
                return;
            }
            
            ScreenActivation activation = Stack.Pop();
            IScreen screen = Register.GetScreenWithID(activation.ID);
            if (screen != null)
            {
                // Passes false so returning does not push the current screen back onto the stack.
                ActivateScreenWithID(activation.ID, activation.Parameter, false);
            }
            else
            {
                // The register may have discarded some of the screen data, re-push it.
                LoadAndActivateScreenWithID(activation.Bundles, activation.ID, activation.Parameter, false);
            }
        }

        private void ActivateScreenWithID(string screenID, object optionalParameter, bool pushPreviousToStack)
        {
            // A different pending screen only triggers a warning. If activation succeeds below,
            // the pending ID is cleared, and that screen is not activated when loading ends.
            if ((string.IsNullOrEmpty(loadAndActivateScreen) == false) && (string.Equals(screenID, loadAndActivateScreen) == false))
            {
                Debug.LogWarningFormat("Screens: Waiting to activate different screen: {0}", loadAndActivateScreen);
            }

            IScreen newScreen = register.GetScreenWithID(screenID);
            if (newScreen == null)
            {
                // We may have forgotten this screen with the Register. Let's try loading it again.
                string[] bundlesForScreen = register.GetBundlesForScreen(screenID);
                if (bundlesForScreen != null)
                {
                    Debug.LogFormat("Screens: Load and activate screen {0} from bundles.", screenID);
                    LoadAndActivateScreenWithID(bundlesForScreen, screenID, optionalParameter, pushPreviousToStack);
                }
                else
                {
                    Debug.LogWarningFormat("Screens: Can't set active screen {0}. No screen with that ID registered.", screenID);
                }

                return;
            }

            // Reactivating the current screen does nothing and leaves any pending request
            // untouched.
            if (object.Equals(currentActiveScreen, newScreen) == true)
            {
                Debug.LogWarningFormat("Screens: Screen {0} is already active.", screenID);
                return;
            }

            loadAndActivateScreen = string.Empty;
            loadAndActivateParameter = null;
            loadAndActivatePushToStack = false;

            waitingToActivateScreen = false;

            // The prior screen is pushed with its parameter and bundles before it is deactivated,
            // so SetPreviousScreen can restore or reload it.
            IScreen priorScreen = ScreenActivation.ActiveScreen;
            if (priorScreen != null)
            {
                if (pushPreviousToStack == true)
                {
                    stack.Push(priorScreen.ScreenID, ScreenActivation.ActiveScreenParameter, ScreenActivation.ActiveScreenBundles);
                }

                priorScreen.OnDeactivate();
            }

            currentActiveScreen = newScreen;

            DynamicBundleLoader loader = DynamicBundleLoader.BundleLoaderInstance;
            // Records every bundle loaded at this moment, not only those requested for this
            // screen; SetPreviousScreen reloads from this list.
            string[] bundles = loader.GetLoadedBundles();
            activationTracker.OnScreenActivated(newScreen, optionalParameter, bundles);

            // The parameter is delivered before OnActivate, so the screen can read it there.
            currentActiveScreen.OnScreenActivationParameter(optionalParameter);
            currentActiveScreen.OnActivate();

            // Reports false, ending any wait started by LoadAndActivateScreenWithID.
            onWaitingToActivateScreen(waitingToActivateScreen);
        }

        private static bool ArrayContains(string[] array, string value)
        {
            int count = (array != null) ? array.Length : 0;
            bool result = false;
            for (int i = 0; i < count; i++)
            {
                if (string.Equals(array[i], value) == true)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// True only when every requested path appears in loadingBundles, compared as exact
        /// strings. An empty request counts as contained.
        /// </summary>
        private static bool IsLoadingBundles(string[] loadingBundles, string[] bundles)
        {
            if ((loadingBundles == null) || (bundles == null))
            {
                return false;
            }

            // If loading bundles contains all requested bundles, return true
            bool result = true;
            for (int i = 0; i < bundles.Length; i++)
            {
                if (ArrayContains(loadingBundles, bundles[i]) == false)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        private bool IsActivatingScreen(string screenID, object optionalParameter, bool pushPreviousToStack)
        {
            if (waitingToActivateScreen == false)
            {
                return false;
            }

            // The parameter is compared by reference, so an equal but separately boxed value
            // counts as a new request.
            return string.Equals(screenID, loadAndActivateScreen) &&
                loadAndActivateParameter == optionalParameter &&
                loadAndActivatePushToStack == pushPreviousToStack;
        }

        private void LoadAndActivateScreenWithID(string[] bundles, string screenID, object optionalParameter, bool pushPreviousToStack)
        {
            if (IsActivatingScreen(screenID, optionalParameter, pushPreviousToStack) == true)
            {
                Debug.LogErrorFormat("Screens: Already waiting to activate {0}.", screenID);
                return;
            }

            IScreen screen = register.GetScreenWithID(screenID);
            if (screen != null)
            {
                Debug.LogFormat("Screens: Screen {0} already loaded, activating immediately.", screenID);
                ActivateScreenWithID(screenID, optionalParameter, pushPreviousToStack);
                return;
            }

            if (IsLoadingBundles(loadAndActivateBundles, bundles) == true)
            {
                Debug.LogErrorFormat("Screens: Already loading bundles for screen {0}.", screenID);
                return;
            }

            DynamicBundleLoader bundleLoader = DynamicBundleLoader.BundleLoaderInstance;
            if (bundleLoader == null)
            {
                Debug.LogError("Screens: Bundle loader not available.");
                return;
            }

            // Unsubscribing first leaves exactly one subscription after the add below; removing an
            // absent handler does nothing.
            bundleLoader.OnIsLoadingChanged -= bundleLoader_OnIsLoadingChanged;
            // References for the previous pending request are released before the new ones are
            // added. A path in both sets goes 1 to 0 to 1 within this call. The loader reads
            // counts only in Update, so that path is not unloaded.
            if (loadAndActivateBundles != null)
            {
                for (int i = 0; i < loadAndActivateBundles.Length; i++)
                {
                    bundleLoader.RemoveBundle(loadAndActivateBundles[i]);
                }
            }

            int bundleCount = (bundles != null) ? bundles.Length : 0;

            // Copied so later changes to the caller's array do not change which references are
            // released.
            loadAndActivateBundles = new string[bundleCount];
            System.Array.Copy(bundles, loadAndActivateBundles, bundleCount);

            loadAndActivateScreen = screenID;
            loadAndActivateParameter = optionalParameter;
            loadAndActivatePushToStack = pushPreviousToStack;
            bundleLoader.OnIsLoadingChanged += bundleLoader_OnIsLoadingChanged;

            for (int i = 0; i < bundleCount; i++)
            {
                bundleLoader.AddBundle(loadAndActivateBundles[i]);
            }

            // Set after the references are added; ActivateScreenWithID clears it again.
            waitingToActivateScreen = true;
            onWaitingToActivateScreen(waitingToActivateScreen);
        }

        private void bundleLoader_OnIsLoadingChanged(DynamicBundleLoader bundleLoader, bool isLoading)
        {
            // Only the change to not loading matters; the start of loading is ignored.
            if (isLoading == false)
            {
                if (string.IsNullOrEmpty(loadAndActivateScreen) == false)
                {
                    ActivateScreenWithID(loadAndActivateScreen, loadAndActivateParameter, loadAndActivatePushToStack);
                }

                // Removing the handler during its own invocation does not affect the current call,
                // since the invocation list is fixed when invoked.
                bundleLoader.OnIsLoadingChanged -= bundleLoader_OnIsLoadingChanged;

                // These references are dropped once loading ends. A bundle with no other AddBundle
                // reference is queued for unload on the loader's next Update.
                for (int i = 0; i < loadAndActivateBundles.Length; i++)
                {
                    bundleLoader.RemoveBundle(loadAndActivateBundles[i]);
                }

                loadAndActivateBundles = null;
            }
        }
    }
}
