/*
 * Sets how many audio tracks a VideoPlayer controls, converting the int port value to the ushort
 * the property takes. The count port is read only when the player is present. With no player, the
 * node logs an error, assigns nothing and still calls SetAsDone.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-controlledAudioTrackCount.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer ControlledAudioTrackCount", "Sets the controlled audio track count on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-controlledAudioTrackCount")]
    internal sealed class VideoPlayerSetControlledAudioTrackCount : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [AllowOnlyPositive]
        [ScriptPort("controlledAudioTrackCount", "The controlled audio track count value to set for the Video Player.")]
        private InputPort<int> controlledAudioTrackCount = new InputPort<int>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // In the default unchecked context the cast keeps only the low 16 bits, so 70000
                // becomes 4464 and -1 becomes 65535; this method does no clamping of its own,
                // whatever AllowOnlyPositive does.
                videoPlayer.controlledAudioTrackCount = (ushort) this.controlledAudioTrackCount.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Runs on both paths, so a skipped assignment doesn't stop execution.
            SetAsDone();
        }
    }
    #endregion
}
