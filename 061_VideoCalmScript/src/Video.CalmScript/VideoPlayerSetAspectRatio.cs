/*
 * Writes an aspect ratio enum from an input port onto a VideoPlayer. The value port is read only
 * after the player is known to be non-null. With no player, the node logs an error, changes
 * nothing and still calls SetAsDone so execution continues.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-aspectRatio.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer AspectRatio", "Sets the aspect ratio on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-aspectRatio")]
    internal sealed class VideoPlayerSetAspectRatio : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("aspectRatio", "The aspect ratio value to set for the Video Player.")]
        private InputPort<VideoAspectRatio> aspectRatio = new InputPort<VideoAspectRatio>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The enum goes to the player exactly as read; this method does no range or value
                // check of its own.
                videoPlayer.aspectRatio = this.aspectRatio.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Reached on both paths, so a missing player never halts the graph and shows up only
            // in the log.
            SetAsDone();
        }
    }
    #endregion
}
