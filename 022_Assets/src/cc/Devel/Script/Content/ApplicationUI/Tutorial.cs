/*
 * Shows a tutorial panel once, unless the player chose never to see it again. Start reads the
 * choice from PlayerPrefs, storing "False" when the key is missing, and hides the panel if the
 * stored value equals bool.TrueString. OnNeverShowClose copies the toggle into memory, and OnClose
 * then saves it and hides the panel. A toggle change only persists when OnNeverShowClose runs
 * before OnClose.
 */
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Tutorial.
    /// </summary>
    public class Tutorial : MonoBehaviour
    {
        /// <summary>
        /// A value of tutorial toggle
        /// </summary>
        bool again;
        /// <summary>
        /// tutorial toggle UI
        /// </summary>
        [SerializeField, Tooltip("Tutorial toggle UI.")]
        ToggleSound toggle;

        /// <summary>
        /// Tutorial key value name.
        /// </summary>
        [SerializeField, Tooltip("Tutorial key value name.")]
        string keyValueName = string.Empty;

        void Start()
        {
            bool hasKey = PlayerPrefs.HasKey(keyValueName);
            if (hasKey)
            {
                // Any stored value other than bool.TrueString counts as false.
                again = PlayerPrefs.GetString(keyValueName).Equals(bool.TrueString) ? true : false;
            }
            else
            {
                again = false;
                PlayerPrefs.SetString(keyValueName, again.ToString());
            }

            // The panel stays visible only while the player has not opted out.
            this.gameObject.SetActive(!again);

            toggle.isOn = again;
        }

        public void OnClose()
        {
            PlayerPrefs.SetString(keyValueName, again.ToString());

            this.gameObject.SetActive(false);
        }

        public void OnNeverShowClose()
        {
            again = toggle.isOn;
        }
    }
}
