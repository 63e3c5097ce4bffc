using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Hides its object while the book is captured to video.
    /// </summary>
    public class TurnOffForVideoCapture : MonoBehaviour
    {
        public static bool VideoCaptureMode;

        private void OnEnable()
        {
            if (VideoCaptureMode)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>A page was read; no capture's indicator counts it here.</summary>
        public static void NextPage()
        {
        }
    }
}
