/*
 * Applies a render mode enum from an input port to a VideoPlayer. The mode port is read only after
 * a non-null check on the player. Otherwise the node logs an error and leaves the player alone.
 * Both paths end in SetAsDone.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-renderMode.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer RenderMode", "Sets the render mode on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-renderMode")]
    internal sealed class VideoPlayerSetRenderMode : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("renderMode", "The render mode value to set for the Video Player.")]
        private InputPort<VideoRenderMode> renderMode = new InputPort<VideoRenderMode>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The enum value is assigned as read; nothing here checks that the matching
                // target, such as a camera or texture, is set.
                videoPlayer.renderMode = this.renderMode.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Runs regardless of the branch taken, so a missing player never blocks downstream
            // nodes.
            SetAsDone();
        }
    }
    #endregion
}
