/*
 * Fires the linked triggers after a seek on a VideoPlayer completes, hooking seekCompleted on the
 * port's player during OnInit and releasing it during OnDeinit.
 */
using UnityEngine.Video;
using CalmScript;

namespace Video.CalmScript.Events
{
    [ScriptNode("Events/Video/VideoPlayer/VideoPlayer Seek Completed",
               "Invoked after a seek operation completes.",
               UnityDocsFunction = "Video.VideoPlayer-seekCompleted")]
    internal sealed class VideoPlayerSeekCompletedEvent : ScriptEvent
    {
        [ScriptPort("videoPlayer", "The video player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        private VideoPlayer cachedPlayer;

        protected override void OnInit(bool stage)
        {
            base.OnInit(stage);

            // Base init runs first; subscription happens only when stage is true, and OnDeinit
            // likewise detaches only for a true stage.
            if(stage)
            {
                cachedPlayer = videoPlayer.GetValue();
                if(cachedPlayer != null)
                    cachedPlayer.seekCompleted += OnSeekCompleted;
            }
        }

        protected override void OnDeinit(bool stage)
        {
            base.OnDeinit(stage);

            if(stage && cachedPlayer != null)
            {
                cachedPlayer.seekCompleted -= OnSeekCompleted;
                cachedPlayer = null;
            }
        }

        private void OnSeekCompleted(VideoPlayer source)
        {
            // A seek completing while the node is busy is ignored; otherwise the occurrence is
            // recorded before the triggers run.
            if(IsBusy)
                return;

            OnEventOccured();
            LinkedExecutor.ExecuteTriggers();
        }
    }
}
