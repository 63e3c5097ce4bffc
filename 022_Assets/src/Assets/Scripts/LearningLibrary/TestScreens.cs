/*
 * Switches screens from the keyboard. The activation key loads the configured screen from a bundle
 * under the streaming assets path. The back key asks the global ScreenManager to return to the
 * previous screen.
 */
using UnityEngine;

namespace LearningLibrary
{
    public class TestScreens : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Bundle to load before activating.")]
        private string bundle;

        [SerializeField]
        [Tooltip("Screen ID to activate.")]
        private string screenID = string.Empty;

        [SerializeField]
        [Tooltip("Key code used for activating.")]
        private KeyCode activationKey = KeyCode.Alpha5;

        [SerializeField]
        [Tooltip("Key code used for back.")]
        private KeyCode backKey = KeyCode.Alpha6;

        void Update()
        {
            var screenManager = Screens.ScreenManager.Global;

            // Loads and Activates screen.
            if (Input.GetKeyDown(activationKey)) {
                // Turns the serialized bundle name into a streaming-assets path before the screen
                // is loaded.
                var bundlePath = AppSystem.AppSystem.CreateStreamingAssetsPath(bundle);
                screenManager.LoadScreen(bundlePath, screenID);
            }

            // Sets the previous screen.
            if (Input.GetKeyDown(backKey)) {
                screenManager.SetPreviousScreen();
            }
        }
    }
}
