/*
 * Holds the state of the most recently activated screen, written only through the internal
 * OnScreenActivated and read through getters.
 */
namespace Screens
{
    /// <summary>
    /// Track data related to the currently active screen.
    /// </summary>
    public class ScreenActivationTracker
    {
        private IScreen activeScreen;
        private object activeScreenParameter;
        private string[] activeScreenBundles;
        /// <summary>
        /// Counts activations since creation, so comparing a saved Sequence with the current one
        /// tells whether another activation happened, even of the same screen.
        /// </summary>
        private int activeScreenSequence;

        public IScreen ActiveScreen
        {
            get
            {
                return activeScreen;
            }
        }

        public object ActiveScreenParameter
        {
            get
            {
                return activeScreenParameter;
            }
        }

        public string[] ActiveScreenBundles
        {
            get
            {
                return activeScreenBundles;
            }
        }

        public int Sequence
        {
            get
            {
                return activeScreenSequence;
            }
        }

        /// <summary>
        /// Replaces all three values together and bumps the sequence; values are stored as given,
        /// so a null parameter or bundles array stays null.
        /// </summary>
        internal void OnScreenActivated(IScreen screen, object parameter, string[] bundles)
        {
            activeScreen = screen;
            activeScreenParameter = parameter;
            activeScreenBundles = bundles;
            activeScreenSequence += 1;
        }
    }
}
