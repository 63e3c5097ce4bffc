/*
 * Exposes the Renderer that a VideoPlayer targets on an output port. The player port is read once
 * per execution and the renderer reference is copied to the result. When no player is connected,
 * the node logs an error, writes null and still calls SetAsDone, so execution continues downstream
 * in every case.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-targetMaterialRenderer.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer TargetMaterialRenderer", "Gets the target material renderer from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetMaterialRenderer")]
    internal sealed class VideoPlayerGetTargetMaterialRenderer : ScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("targetMaterialRenderer", "The resulting target material renderer from the Video Player.")]
        private OutputPort<Renderer> result = new OutputPort<Renderer>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                this.result.Value = videoPlayer.targetMaterialRenderer;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // The output is reset to null here so that a value written by an earlier
                // successful run doesn't linger on the port.
                this.result.Value = null;
            }

            SetAsDone();
        }
    }
    #endregion
}
