/*
 * Turns a VideoPlayer's errorReceived callback into a script event that exposes the error text and
 * fires linked triggers; OnInit subscribes to the port's player and OnDeinit detaches from the
 * same cached one.
 */
using UnityEngine.Video;
using CalmScript;

namespace Video.CalmScript.Events
{
    [ScriptNode("Events/Video/VideoPlayer/VideoPlayer Error Received",
               "Errors such as HTTP connection problems are reported through this event.",
               UnityDocsFunction = "Video.VideoPlayer-errorReceived")]
    internal sealed class VideoPlayerErrorReceivedEvent : ScriptEvent
    {
        [ScriptPort("videoPlayer", "The video player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("message", "The error message.")]
        private OutputPort<string> message = new OutputPort<string>();

        /// <summary>
        /// Player subscribed in OnInit, kept so OnDeinit unsubscribes that exact instance; null
        /// means nothing is attached.
        /// </summary>
        private VideoPlayer cachedPlayer;

        protected override void OnInit(bool stage)
        {
            base.OnInit(stage);

            if(stage)
            {
                cachedPlayer = videoPlayer.GetValue();
                if(cachedPlayer != null)
                    cachedPlayer.errorReceived += OnErrorReceived;
            }
        }

        protected override void OnDeinit(bool stage)
        {
            base.OnDeinit(stage);

            if(stage && cachedPlayer != null)
            {
                cachedPlayer.errorReceived -= OnErrorReceived;
                cachedPlayer = null;
            }
        }

        private void OnErrorReceived(VideoPlayer source, string message)
        {
            if(IsBusy)
                return;

            // Set before triggering so downstream nodes read this error's text; the IsBusy guard
            // drops errors without updating it.
            this.message.Value = message;
            OnEventOccured();
            LinkedExecutor.ExecuteTriggers();
        }
    }
}
