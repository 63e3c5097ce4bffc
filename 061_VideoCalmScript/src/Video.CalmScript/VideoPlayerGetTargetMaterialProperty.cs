/*
 * Reads the name of the material property that a VideoPlayer targets and puts it on a string
 * output port. OnExecuted reads the player port once. It copies the property, or null when no
 * player is connected, and then calls SetAsDone on both paths.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-targetMaterialProperty.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer TargetMaterialProperty", "Gets the target material property from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetMaterialProperty")]
    internal sealed class VideoPlayerGetTargetMaterialProperty : ScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("targetMaterialProperty", "The resulting target material property from the Video Player.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                this.result.Value = videoPlayer.targetMaterialProperty;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // A missing player yields null rather than leaving a value from an earlier run on
                // the port, so later nodes never see a stale name.
                this.result.Value = null;
            }

            // Runs after either branch, so a missing player shows up only as the logged error and
            // never stops the graph.
            SetAsDone();
        }
    }
    #endregion
}
