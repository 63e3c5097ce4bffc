/*
 * Writes a bool from an input port to a VideoPlayer's isLooping flag. The player port is read and
 * checked first, and the flag port is read only when a player exists. A missing player is logged,
 * and SetAsDone runs on both paths so the graph continues.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-isLooping.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer IsLooping", "Sets the is looping on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-isLooping")]
    internal sealed class VideoPlayerSetIsLooping : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("isLooping", "The is looping value to set for the Video Player.")]
        private InputPort<bool> isLooping = new InputPort<bool>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The bool is passed straight through; an unconnected port supplies whatever
                // GetValue returns for it.
                videoPlayer.isLooping = this.isLooping.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Completion is unconditional, so callers can't learn from flow alone whether the flag
            // was written.
            SetAsDone();
        }
    }
    #endregion
}
