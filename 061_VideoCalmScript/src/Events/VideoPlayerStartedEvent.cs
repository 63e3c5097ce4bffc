/*
 * Fires the linked triggers when a VideoPlayer starts playing, subscribing to its started event in
 * OnInit and unsubscribing from the cached player in OnDeinit.
 */
using UnityEngine.Video;
using CalmScript;

namespace Video.CalmScript.Events
{
    [ScriptNode("Events/Video/VideoPlayer/VideoPlayer Started",
               "Invoked immediately after Play is called.",
               UnityDocsFunction = "Video.VideoPlayer-started")]
    internal sealed class VideoPlayerStartedEvent : ScriptEvent
    {
        [ScriptPort("videoPlayer", "The video player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        /// <summary>
        /// Kept non-null only while subscribed; OnDeinit clears it after detaching, so a repeated
        /// deinit does nothing.
        /// </summary>
        private VideoPlayer cachedPlayer;

        protected override void OnInit(bool stage)
        {
            base.OnInit(stage);

            if(stage)
            {
                cachedPlayer = videoPlayer.GetValue();
                if(cachedPlayer != null)
                    cachedPlayer.started += OnStarted;
            }
        }

        protected override void OnDeinit(bool stage)
        {
            base.OnDeinit(stage);

            if(stage && cachedPlayer != null)
            {
                cachedPlayer.started -= OnStarted;
                cachedPlayer = null;
            }
        }

        private void OnStarted(VideoPlayer source)
        {
            // Skip while busy, so a start during an ongoing execution triggers nothing.
            if(IsBusy)
                return;

            OnEventOccured();
            LinkedExecutor.ExecuteTriggers();
        }
    }
}
