/*
 * Sets a VideoPlayer's skipOnDrop flag from a bool input port. The player is read and null-checked
 * before the flag port is touched. A missing player is logged and nothing is written. SetAsDone is
 * called on both paths, so execution always continues.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-skipOnDrop.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer SkipOnDrop", "Sets the skip on drop on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-skipOnDrop")]
    internal sealed class VideoPlayerSetSkipOnDrop : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("skipOnDrop", "The skip on drop value to set for the Video Player.")]
        private InputPort<bool> skipOnDrop = new InputPort<bool>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The bool from the port is assigned unchanged, with no further check in this
                // method.
                videoPlayer.skipOnDrop = this.skipOnDrop.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Reached whether or not the assignment ran; the log is the only sign of a skipped
            // write.
            SetAsDone();
        }
    }
    #endregion
}
