/*
 * Sets the Renderer whose material a VideoPlayer targets, from an input port. The player port is
 * read and null-checked before the renderer port is read. Without a player, the node logs an error
 * and changes nothing. SetAsDone follows on both paths, so the graph always continues.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-targetMaterialRenderer.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer TargetMaterialRenderer", "Sets the target material renderer on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetMaterialRenderer")]
    internal sealed class VideoPlayerSetTargetMaterialRenderer : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        /// <summary>
        /// AllowNull permits a null Renderer, which is passed straight to targetMaterialRenderer
        /// without substitution, unlike the string property setter, which swaps null for an empty
        /// string.
        /// </summary>
        [AllowNull]
        [ScriptPort("targetMaterialRenderer", "The target material renderer value to set for the Video Player.")]
        private InputPort<Renderer> targetMaterialRenderer = new InputPort<Renderer>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // Only the reference is stored; the player and the graph share the same Renderer
                // object afterwards.
                videoPlayer.targetMaterialRenderer = this.targetMaterialRenderer.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Called regardless of outcome, so the log is the only sign that the assignment was
            // skipped.
            SetAsDone();
        }
    }
    #endregion
}
