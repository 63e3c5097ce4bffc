/*
 * Assigns an audio output mode enum to a VideoPlayer. OnExecuted reads the player first and reads
 * the mode port only when the player exists. Otherwise it logs an error and leaves everything
 * untouched. SetAsDone is called either way, so downstream nodes run whether or not the assignment
 * happened.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region VideoPlayer

    // https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-audioOutputMode.html
    [ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer AudioOutputMode", "Sets the audio output mode on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-audioOutputMode")]
    internal sealed class VideoPlayerSetAudioOutputMode : ScriptAction
    {

        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("audioOutputMode", "The audio output mode value to set for the Video Player.")]
        private InputPort<VideoAudioOutputMode> audioOutputMode = new InputPort<VideoAudioOutputMode>();

        protected override void OnExecuted()
        {
            var videoPlayer = this.videoPlayer.GetValue();
            if (videoPlayer != null)
            {
                // The value is assigned exactly as it arrives from the port, with no validation or
                // conversion in this node.
                videoPlayer.audioOutputMode = this.audioOutputMode.GetValue();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
            }

            // Completion doesn't depend on success: a null player still lets the graph continue,
            // with only the log showing the skip.
            SetAsDone();
        }
    }
    #endregion
}
