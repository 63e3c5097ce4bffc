/*
 * Turns a VideoPlayer's waitForFirstFrame flag into a branch and does not output a value.
 * OnExecuted reads the player port once and calls ExecuteOnTrue or ExecuteOnFalse according to the
 * flag. A missing player is logged and routed to the false branch.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-waitForFirstFrame.html
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer WaitForFirstFrame", "Gets the wait for first frame from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-waitForFirstFrame")]
    internal sealed class VideoPlayerGetWaitForFirstFrame : BranchScriptAction
    {
        
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        /// <summary>
        /// SetAsDone is not called here; the node finishes through whichever branch call it makes,
        /// so each path must end in exactly one of them.
        /// </summary>
        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                if (videoPlayer.waitForFirstFrame)
                {
                    ExecuteOnTrue();
                }
                else
                {
                    ExecuteOnFalse();
                }
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // A null player takes the same branch as a player with the flag off; only the
                // logged error separates the two cases.
                ExecuteOnFalse();
            }
        }

    }
    #endregion
}
