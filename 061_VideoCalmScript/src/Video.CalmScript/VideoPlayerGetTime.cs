/*
 * Reports a VideoPlayer's playback time as a float on an output port. The player port is read
 * once. The double time value is narrowed to float, or 0 is written when no player is connected,
 * and SetAsDone follows in either case.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-time.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer Time", "Gets the time from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-time")]
    internal sealed class VideoPlayerGetTime : ScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("time", "The resulting time from the Video Player.")]
        private OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // VideoPlayer.time is a double; the float cast keeps about seven significant
                // digits, so 3600.123456 seconds comes out as roughly 3600.1235.
                this.result.Value = (float) videoPlayer.time;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // Zero is also a real playback time, so on its own the output doesn't show that
                // the player was missing.
                this.result.Value = 0f;
            }

            SetAsDone();
        }
    }
    #endregion
}
