/*
 * Plays an intro video with curve-driven fades, then hands control to the application's running
 * state. Start makes the video transparent and prepares the clip, and the prepare callback starts
 * playback. A missing clip, failed preparation, playback error, clip end or right-arrow press only
 * sets the continueToRunning flag. Update acts on that flag once no state change is in progress,
 * stopping and detaching the player before requesting the running state. Each frame Update also
 * sets the camera alpha from the fade curves based on playback time.
 */
using UnityEngine;
using AppSystem;
using UnityEngine.Video;

namespace LearningLibrary
{
    public class IntroVideo : MonoBehaviour
    {
        [Tooltip("The video player for the intro video.")]
        [SerializeField]
        private VideoPlayer videoPlayer;

        /// <summary>
        /// Set from callbacks and input but consumed only in Update, so the transition runs from
        /// the frame loop and waits for any state change already underway.
        /// </summary>
        private bool continueToRunning;

        /// <summary>
        /// The total time for the fade in.
        /// </summary>
        [Tooltip("The total time for the fade in.")]
        [SerializeField]
        private float fadeInTime = 1f;

        /// <summary>
        /// The total time for the fade out.
        /// </summary>
        [Tooltip("The total time for the fade out.")]
        [SerializeField]
        private float fadeOutTime = 1f;

        /// <summary>
        /// The fade in curve.
        /// </summary>
        [Tooltip("The fade in curve.")]
        [SerializeField]
        private AnimationCurve fadeInCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        /// <summary>
        /// The fade out curve.
        /// </summary>
        [Tooltip("The fade out curve.")]
        [SerializeField]
        private AnimationCurve fadeOutCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

        private void OnEnable()
        {
            // Paired with the removals in OnDisable so a disabled component stops receiving player
            // events.
            videoPlayer.loopPointReached += OnLoopPointReached;
            videoPlayer.errorReceived += videoPlayer_errorReceived;
        }

        private void videoPlayer_errorReceived(VideoPlayer source, string message)
        {
            Debug.LogErrorFormat(source, "Video Playback Error: {0}", message);
            continueToRunning = true;
        }

        private void OnDisable()
        {
            videoPlayer.loopPointReached -= OnLoopPointReached;
            videoPlayer.errorReceived -= videoPlayer_errorReceived;
        }

        private void Start()
        {
            // Start video transparent
            videoPlayer.targetCameraAlpha = 0.0f;

            if (videoPlayer.clip == null)
            {
                continueToRunning = true;
                return;
            }

            // Prepare the Videoplayer and play
            Debug.LogFormat("Intro Video: Preparing video.");
            // The handler removes itself on its first call, so preparation completes into playback
            // once.
            videoPlayer.prepareCompleted += videoPlayer_prepareCompleted;
            videoPlayer.Prepare();
        }

        private void videoPlayer_prepareCompleted(VideoPlayer source)
        {
            videoPlayer.prepareCompleted -= videoPlayer_prepareCompleted;

            // Any failure here still sets the flag, so the app never stalls on the intro.
            if (source == null)
            {
                Debug.LogError("Null source player.");
                continueToRunning = true;
                return;
            }

            if (source.isPrepared)
            {
                Debug.LogFormat("Intro Video: Finished preparing video.");
                source.Play();
            }
            else
            {
                Debug.LogError("Source player not prepared.", source);
                continueToRunning = true;
            }
        }

        private void Update()
        {
            if (continueToRunning && !AppSystem.AppSystem.Application.States.StateChangeInProgress)
            {
                StopVideoAndContinueToRunningState();
                // Cleared after the call so each trigger requests the running state only once.
                continueToRunning = false;
            }

            // Each frame check if we need to update the fade on the video.
            float clipDuration = videoPlayer.frameCount / videoPlayer.frameRate;
            // Duration is frameCount divided by frameRate, e.g. 300 frames at 30 fps gives 10
            // seconds; a duration that is not above zero skips fading entirely.
            if (clipDuration > 0.0)
            {
                float currentTime = (float)videoPlayer.time;
                float remainingTime = clipDuration - currentTime;

                // Fade-out is checked before fade-in, so a clip shorter than both fades fades out.
                // With a 10 second clip and a fadeOutTime of 1, time 9.5 leaves 0.5 seconds,
                // giving t = 0.5. Between the fades alpha keeps its last value.
                if (remainingTime <= 0.0f)
                {
                    videoPlayer.targetCameraAlpha = 0.0f;
                }
                else if (remainingTime < fadeOutTime)
                {
                    float fadeOutT = 1.0f - (remainingTime / fadeOutTime);
                    float fadeOutValue = fadeOutCurve.Evaluate(fadeOutT);
                    videoPlayer.targetCameraAlpha = Mathf.Clamp01(fadeOutValue);
                }
                else if (currentTime < fadeInTime)
                {
                    // At time 0.25 with a fadeInTime of 1, t is 0.25; clamping keeps alpha within
                    // 0 to 1 even if a curve overshoots.
                    float fadeInT = currentTime / fadeInTime;
                    float fadeInValue = fadeInCurve.Evaluate(fadeInT);
                    videoPlayer.targetCameraAlpha = Mathf.Clamp01(fadeInValue);
                }
            }

            // If the right key is pressed, continue to the running state.
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                continueToRunning = true;
            }
        }

        /// <summary>
        /// Called when the video is done playing or if the video couldn't play.
        /// </summary>
        /// <param name="source">VideoPlayer</param>
        private void OnLoopPointReached(VideoPlayer source)
        {
            continueToRunning = true;
        }

        private void StopVideoAndContinueToRunningState()
        {
            // Clearing the clip, camera and audio target detaches the player so nothing keeps
            // drawing or playing over the running state.
            videoPlayer.Stop();
            videoPlayer.targetCameraAlpha = 0.0f;
            videoPlayer.enabled = false;
            videoPlayer.clip = null;
            videoPlayer.targetCamera = null;
            videoPlayer.SetTargetAudioSource(0, null);

            // Transition to the Running (2) state.
            StateMachine statesMachine = AppSystem.AppSystem.Application.States;
            int runningState = statesMachine.UserStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationRunning);
            statesMachine.ChangeState(runningState, false);
        }
    }
}
