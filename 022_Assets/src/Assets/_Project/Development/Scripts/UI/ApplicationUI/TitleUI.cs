/*
 * Shows and hides a loading popup and closes it automatically after a timeout. Show activates the
 * popup and seeds a timer, Update adds frame time while it is shown, and Close runs once the timer
 * passes 10 seconds.
 */
namespace ApplicationUI
{
    using Localization;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

	public class OverlayLoading : MonoBehaviour
    {
        [SerializeField][Tooltip("Network Loading Gameobject.")]
        private GameObject loadingPopup = null;

        private bool display = false;
        private float waitTime = 0.0f;

        private void Start()
        {
            loadingPopup.SetActive(false);            
        }

        private void Update()
        {
            if(loadingPopup == null)
            {
                return;
            }

            if (display)
            {
                // The timer only advances while the popup is shown; Close resets it to zero.
                waitTime += Time.deltaTime;

                if(waitTime > 10.0f)
                {
                    Close();
                }
            }                 
        }

        /// <summary>
        /// The argument is where the timer starts, not a duration. Show(3) closes the popup after
        /// about 7 more seconds, and Show(0) after 10.
        /// </summary>
        public void Show(float waitTime)
        {
            if (loadingPopup == null)
            {
                return;
            }
            this.waitTime = waitTime;
            display = true;
            loadingPopup.SetActive(true);
        }

        public void Close()
        {
            if (loadingPopup == null)
            {
                return;
            }
            waitTime = 0f;
            display = false;
            loadingPopup.SetActive(false);
        }
    }
}
