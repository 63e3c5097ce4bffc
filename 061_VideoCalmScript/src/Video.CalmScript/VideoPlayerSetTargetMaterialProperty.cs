/*
 * Sets which material property name a VideoPlayer writes into, from a string input port. The name
 * port is read only when the player is non-null, and a null name is replaced before assignment.
 * With no player, the node logs an error, and SetAsDone runs in both cases.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-targetMaterialProperty.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer TargetMaterialProperty", "Sets the target material property on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetMaterialProperty")]
    internal sealed class VideoPlayerSetTargetMaterialProperty : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        /// <summary>
        /// AllowNull lets the port produce null, which the coalescing step below turns into
        /// string.Empty.
        /// </summary>
        [AllowNull]
        [ScriptPort("targetMaterialProperty", "The target material property value to set for the Video Player.")]
        private InputPort<string> targetMaterialProperty = new InputPort<string>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The null-coalescing operator means this node never assigns null: a null input is
                // written as string.Empty, and any other string is passed through unchanged.
                videoPlayer.targetMaterialProperty = this.targetMaterialProperty.GetValue() ?? string.Empty;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Always reached, so a missing player doesn't interrupt the flow.
            SetAsDone();
        }
    }
    #endregion
}
