using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Hides its object while the book is captured to video, and counts the pages read for the capture's indicator.
    /// </summary>
    public class TurnOffForVideoCapture : MonoBehaviour
    {
        public static bool VideoCaptureMode;

        public static int PagesCompleted { get; private set; }

        private void OnEnable()
        {
            if (VideoCaptureMode)
            {
                gameObject.SetActive(false);
            }
        }

        public static void NextPage()
        {
            PagesCompleted++;
        }
    }
}
