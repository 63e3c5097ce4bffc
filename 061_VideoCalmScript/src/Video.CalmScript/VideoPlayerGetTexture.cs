/*
 * Outputs the Texture a VideoPlayer currently exposes through its texture property. The input port
 * is read once and the reference is copied to the result. With no player connected, the node logs
 * an error and writes null, then always calls SetAsDone.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-texture.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer Texture", "Gets the texture from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-texture")]
    internal sealed class VideoPlayerGetTexture : ScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("texture", "The resulting texture from the Video Player.")]
        private OutputPort<Texture> result = new OutputPort<Texture>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                this.result.Value = videoPlayer.texture;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // A null here looks just like a player whose texture is null, so consumers can't
                // use the output alone to detect that the player was missing.
                this.result.Value = null;
            }

            SetAsDone();
        }
    }
    #endregion
}
