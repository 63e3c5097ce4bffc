/*
 * Sets the VideoClip on a VideoPlayer from an input port. The clip port is read only once a player
 * is confirmed. A missing player is logged and skipped, and SetAsDone runs on both paths.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-clip.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer Clip", "Sets the clip on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-clip")]
    internal sealed class VideoPlayerSetClip : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        /// <summary>
        /// AllowNull lets this port deliver null, and the null is assigned to the player's clip
        /// unchanged.
        /// </summary>
        [AllowNull]
        [ScriptPort("clip", "The clip value to set for the Video Player.")]
        private InputPort<VideoClip> clip = new InputPort<VideoClip>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                videoPlayer.clip = this.clip.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Called whether or not a player was present, so a missing player never blocks the
            // flow.
            SetAsDone();
        }
    }
    #endregion
}
