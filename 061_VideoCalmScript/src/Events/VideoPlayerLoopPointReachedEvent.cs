/*
 * Fires the linked triggers when a VideoPlayer reaches its loop point; subscription happens in
 * OnInit for the port's player and is undone in OnDeinit, with no output ports.
 */
using UnityEngine.Video;
using CalmScript;

namespace Video.CalmScript.Events
{
    [ScriptNode("Events/Video/VideoPlayer/VideoPlayer Loop Point Reached",
               "Invoked when the VideoPlayer reaches the end of the content to play.",
               UnityDocsFunction = "Video.VideoPlayer-loopPointReached")]
    internal sealed class VideoPlayerLoopPointReachedEvent : ScriptEvent
    {
        [ScriptPort("videoPlayer", "The video player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        private VideoPlayer cachedPlayer;

        protected override void OnInit(bool stage)
        {
            base.OnInit(stage);

            if(stage)
            {
                // The port is read only once here, so a player assigned later is not observed
                // until the next init; a null player leaves the event unsubscribed and it never
                // fires.
                cachedPlayer = videoPlayer.GetValue();
                if(cachedPlayer != null)
                    cachedPlayer.loopPointReached += OnLoopPointReached;
            }
        }

        protected override void OnDeinit(bool stage)
        {
            base.OnDeinit(stage);

            if(stage && cachedPlayer != null)
            {
                cachedPlayer.loopPointReached -= OnLoopPointReached;
                cachedPlayer = null;
            }
        }

        private void OnLoopPointReached(VideoPlayer source)
        {
            if(IsBusy)
                return;

            OnEventOccured();
            LinkedExecutor.ExecuteTriggers();
        }
    }
}
