/*
 * Publishes the RenderTexture a VideoPlayer targets on an output port. OnExecuted reads the input
 * once and copies the reference. With no player it logs an error and writes null instead, and both
 * paths end in SetAsDone.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-targetTexture.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer TargetTexture", "Gets the target texture from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetTexture")]
    internal sealed class VideoPlayerGetTargetTexture : ScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("targetTexture", "The resulting target texture from the Video Player.")]
        private OutputPort<RenderTexture> result = new OutputPort<RenderTexture>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // Only the reference is copied, so the result is the same RenderTexture object the
                // player uses, or null if it has none.
                this.result.Value = videoPlayer.targetTexture;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // On this path the output is null, the same value a player without a target
                // texture gives; only the log entry tells the two cases apart.
                this.result.Value = null;
            }

            SetAsDone();
        }
    }
    #endregion
}
