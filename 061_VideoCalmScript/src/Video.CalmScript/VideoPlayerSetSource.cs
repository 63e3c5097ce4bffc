/*
 * Sets a VideoPlayer's source enum from an input port. The source port is read only after the
 * player is confirmed present. Otherwise the node logs an error and skips the write. SetAsDone
 * runs afterwards in every case.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-source.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer Source", "Sets the source on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-source")]
    internal sealed class VideoPlayerSetSource : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("source", "The source value to set for the Video Player.")]
        private InputPort<VideoSource> source = new InputPort<VideoSource>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The enum is passed through as read; this node does not set the clip or url that
                // the chosen source relies on.
                videoPlayer.source = this.source.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Always called, so a null player doesn't halt the graph.
            SetAsDone();
        }
    }
    #endregion
}
