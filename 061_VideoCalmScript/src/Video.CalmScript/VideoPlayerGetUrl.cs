/*
 * Copies a VideoPlayer's url string to an output port. The input is read once per execution. With
 * no player connected, the node logs an error and writes null, and both paths finish with
 * SetAsDone so the graph carries on.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-url.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer Url", "Gets the URL from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-url")]
    internal sealed class VideoPlayerGetUrl : ScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("url", "The resulting URL from the Video Player.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The string is passed through unchanged, so whatever the player holds, including
                // an empty string, reaches the output as is.
                this.result.Value = videoPlayer.url;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // Null here keeps the port from holding a URL left over from an earlier run.
                this.result.Value = null;
            }

            SetAsDone();
        }
    }
    #endregion
}
