/*
 * Points a VideoPlayer at a Camera taken from an input port. The player is null-checked first, and
 * the camera port is read only when a player exists. A missing player is logged and no change is
 * made. SetAsDone follows on both paths.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-targetCamera.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer TargetCamera", "Sets the target camera on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetCamera")]
    internal sealed class VideoPlayerSetTargetCamera : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        /// <summary>
        /// AllowNull lets this port yield null, and that null is assigned to targetCamera unchanged
        /// rather than rejected.
        /// </summary>
        [AllowNull]
        [ScriptPort("targetCamera", "The target camera value to set for the Video Player.")]
        private InputPort<Camera> targetCamera = new InputPort<Camera>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // Only the reference is stored, so the player and the graph end up pointing at the
                // same Camera object.
                videoPlayer.targetCamera = this.targetCamera.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Runs on both paths, so execution continues even if the camera wasn't assigned.
            SetAsDone();
        }
    }
    #endregion
}
