/*
 * Writes a bool to a VideoPlayer's sendFrameReadyEvents setting. OnExecuted reads and checks the
 * player port, reads the flag port only when a player exists, and assigns the flag. With no player
 * it logs an error, and it calls SetAsDone on both paths so the node always completes.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-sendFrameReadyEvents.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer SendFrameReadyEvents", "Sets the send frame ready events on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-sendFrameReadyEvents")]
    internal sealed class VideoPlayerSetSendFrameReadyEvents : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("sendFrameReadyEvents", "The send frame ready events value to set for the Video Player.")]
        private InputPort<bool> sendFrameReadyEvents = new InputPort<bool>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The flag is copied as is; this node neither subscribes to nor handles any
                // frame-ready event itself.
                videoPlayer.sendFrameReadyEvents = this.sendFrameReadyEvents.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Unconditional completion, so the graph proceeds whether or not the setting was
            // changed.
            SetAsDone();
        }
    }
    #endregion
}
