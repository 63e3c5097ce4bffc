/*
 * Seeks a VideoPlayer to a frame index taken from an int input port. The frame port is read only
 * after the player is confirmed non-null. Otherwise the node logs an error and skips the
 * assignment. SetAsDone follows in both cases.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-frame.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer Frame", "Sets the frame on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-frame")]
    internal sealed class VideoPlayerSetFrame : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [AllowOnlyPositive]
        [ScriptPort("frame", "The frame value to set for the Video Player.")]
        private InputPort<int> frame = new InputPort<int>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // VideoPlayer.frame is a long, so the int widens implicitly without loss, but this
                // port can't request frames beyond int.MaxValue.
                videoPlayer.frame = this.frame.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Always reached, so the graph moves on even when the seek was skipped.
            SetAsDone();
        }
    }
}
