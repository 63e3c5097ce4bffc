/*
 * Plays a video, pauses or resumes it on each primary mouse press or touch, and leaves the content
 * once playback ends or fails. The video player's end and error events only set a flag. Update
 * checks that flag on the next frame and calls ContentPlayback.ExitContent.
 */
using UnityEngine;
using UnityEngine.Video;

namespace LearningLibrary
{
    public class DefaultVideoPlayback : MonoBehaviour
    {
        [Tooltip("The video player to use for playback.")]
        [SerializeField]
        private VideoPlayer videoPlayer;

        private bool isFinished;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps both handlers attached only while
        /// the component is enabled.
        /// </summary>
        private void OnEnable()
        {
            videoPlayer.loopPointReached += OnLoopPointReached;
            videoPlayer.errorReceived += OnErrorReceived;
        }

        private void OnDisable()
        {
            videoPlayer.loopPointReached -= OnLoopPointReached;
            videoPlayer.errorReceived -= OnErrorReceived;
        }

        private void Update()
        {
            if (isFinished)
            {
                ContentPlayback.ExitContent();
                return;
            }

            // Pause and Play video when screen is touched.
            if (Input.GetMouseButtonDown(0))
            {
                if (videoPlayer.isPlaying)
                {
                    videoPlayer.Pause();
                }
                else
                {
                    videoPlayer.Play();
                }
            }
        }

        private void OnLoopPointReached(VideoPlayer source)
        {
            isFinished = true;
        }

        /// <summary>
        /// An error is handled the same way as reaching the end, so a failing video also exits the
        /// content.
        /// </summary>
        private void OnErrorReceived(VideoPlayer source, string message)
        {
            isFinished = true;
        }
    }
}
