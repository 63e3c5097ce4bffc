/*
 * Assigns a bool from an input port to a VideoPlayer's playOnAwake setting. OnExecuted checks the
 * player before reading the value port. With no player, it logs an error and makes no change.
 * SetAsDone is called afterwards in every case.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-playOnAwake.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer PlayOnAwake", "Sets the play on awake on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-playOnAwake")]
    internal sealed class VideoPlayerSetPlayOnAwake : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("playOnAwake", "The play on awake value to set for the Video Player.")]
        private InputPort<bool> playOnAwake = new InputPort<bool>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The value is written exactly as read, with no conversion or state check in this
                // node.
                videoPlayer.playOnAwake = this.playOnAwake.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Reached on both paths, so a null player is reported only through LogError and
            // doesn't interrupt the graph.
            SetAsDone();
        }
    }
    #endregion
}
