/*
 * Sets a VideoPlayer's playbackSpeed from a float input port. The speed is read only after the
 * player is confirmed non-null. A missing player is logged and skipped, and SetAsDone follows
 * either way.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-playbackSpeed.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer PlaybackSpeed", "Sets the playback speed on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-playbackSpeed")]
    internal sealed class VideoPlayerSetPlaybackSpeed : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("playbackSpeed", "The playback speed value to set for the Video Player.")]
        private InputPort<float> playbackSpeed = new InputPort<float>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The float goes to the player unchanged; this method applies no clamping, sign
                // check or rounding, so a wired 0.5 arrives as 0.5 and -1 as -1.
                videoPlayer.playbackSpeed = this.playbackSpeed.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Always called, so the flow continues even when nothing was assigned.
            SetAsDone();
        }
    }
    #endregion
}
