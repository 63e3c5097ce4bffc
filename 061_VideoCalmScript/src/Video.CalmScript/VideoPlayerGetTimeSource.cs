/*
 * Outputs a VideoPlayer's time source enum. OnExecuted reads the player port once and copies
 * timeSource into the result. When the player is null, it logs an error and writes a fixed
 * fallback value, and then calls SetAsDone on both paths.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-timeSource.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer TimeSource", "Gets the time source from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-timeSource")]
    internal sealed class VideoPlayerGetTimeSource : ScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("timeSource", "The resulting time source from the Video Player.")]
        private OutputPort<VideoTimeSource> result = new OutputPort<VideoTimeSource>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                this.result.Value = videoPlayer.timeSource;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // The fallback AudioDSPTimeSource is also a value a real player can report, so
                // downstream nodes can't tell it apart from a genuine setting; only the log can.
                this.result.Value = VideoTimeSource.AudioDSPTimeSource;
            }

            SetAsDone();
        }
    }
    #endregion
}
