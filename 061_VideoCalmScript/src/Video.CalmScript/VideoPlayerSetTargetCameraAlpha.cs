/*
 * Sets the alpha a VideoPlayer uses with its target camera from a float input port. The alpha port
 * is read only after the player passes a null check. A missing player is logged and skipped, and
 * SetAsDone is called either way so downstream nodes still run.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-targetCameraAlpha.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer TargetCameraAlpha", "Sets the target camera alpha on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetCameraAlpha")]
    internal sealed class VideoPlayerSetTargetCameraAlpha : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        /// <summary>
        /// The Range(0, 1) attribute is not applied in OnExecuted: the value is assigned exactly as
        /// read, so a wired 1.5 reaches the player as 1.5.
        /// </summary>
        [Range(0, 1)]
        [ScriptPort("targetCameraAlpha", "The target camera alpha value to set for the Video Player.")]
        private InputPort<float> targetCameraAlpha = new InputPort<float>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                videoPlayer.targetCameraAlpha = this.targetCameraAlpha.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Unconditional, so a skipped assignment shows up only in the log.
            SetAsDone();
        }
    }
    #endregion
}
