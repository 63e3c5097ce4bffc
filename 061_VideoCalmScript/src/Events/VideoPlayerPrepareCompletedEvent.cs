/*
 * Fires the linked triggers when a VideoPlayer finishes preparing, subscribing to prepareCompleted
 * in OnInit and unsubscribing in OnDeinit, in both cases only when the stage flag is true.
 */
using UnityEngine.Video;
using CalmScript;

namespace Video.CalmScript.Events
{
    [ScriptNode("Events/Video/VideoPlayer/VideoPlayer Prepare Completed",
               "Invoked when the VideoPlayer preparation is complete.",
               UnityDocsFunction = "Video.VideoPlayer-prepareCompleted")]
    internal sealed class VideoPlayerPrepareCompletedEvent : ScriptEvent
    {
        [ScriptPort("videoPlayer", "The video player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        private VideoPlayer cachedPlayer;

        protected override void OnInit(bool stage)
        {
            base.OnInit(stage);

            if(stage)
            {
                cachedPlayer = videoPlayer.GetValue();
                if(cachedPlayer != null)
                    cachedPlayer.prepareCompleted += OnPrepareCompleted;
            }
        }

        protected override void OnDeinit(bool stage)
        {
            base.OnDeinit(stage);

            if(stage && cachedPlayer != null)
            {
                // Detaches from the cached instance rather than re-reading the port, and clearing
                // it stops a second deinit from unsubscribing again.
                cachedPlayer.prepareCompleted -= OnPrepareCompleted;
                cachedPlayer = null;
            }
        }

        /// <summary>
        /// Completions arriving while the node is busy are ignored rather than queued, so a
        /// preparation finishing mid-execution triggers nothing.
        /// </summary>
        private void OnPrepareCompleted(VideoPlayer source)
        {
            if(IsBusy)
                return;

            OnEventOccured();
            LinkedExecutor.ExecuteTriggers();
        }
    }
}
