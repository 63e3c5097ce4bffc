using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Whether the book is captured to video, when effects such as the sparkles stay off.
    /// </summary>
    public class TurnOffForVideoCapture : MonoBehaviour
    {
        public static bool VideoCaptureMode;

        /// <summary>A page was read; no capture's indicator counts it here.</summary>
        public static void NextPage()
        {
        }
    }
}
