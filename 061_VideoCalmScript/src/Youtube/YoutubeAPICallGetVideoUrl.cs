/*
 * A branching script action that requests the raw URL for a YouTube video ID, optionally ranking
 * candidate videos by resolution, then polls the request each Update and takes the true branch
 * with the URL or the false branch with the error text. OnExecuted must run first, since Update
 * reads the request it stores.
 */
using UnityEngine;
using CalmScript;
using Video.Youtube;

namespace Video.CalmScript
{
    [ScriptNode("Actions/Video/YoutubeAPI/YoutubeAPI Get Video Url", "Starts a request to get the raw video URL for a Youtube video with a specific ID.")]
    internal sealed class YoutubeAPICallGetVideoUrl : BranchScriptAction
    {
        [ScriptPort("videoID", "The Youtube video ID.")]
        private InputPort<string> videoID = new InputPort<string>();

        [ScriptPort("preferHD", "If HD videos are preferred.")]
        private InputPort<bool> preferHD = new InputPort<bool>(false);

        [ScriptPort("videoUrl", "The resulting video URL.")]
        private OutputPort<string> videoUrl = new OutputPort<string>();

        [ScriptPort("error", "The resulting error text if any.")]
        private OutputPort<string> error = new OutputPort<string>();

        private VideoUrlRequest urlRequest;

        protected override void OnExecuted()
        {
            urlRequest = YoutubeAPI.GetVideoUrl(videoID);
            if(urlRequest != null)
            {
                if(preferHD.GetValue())  
                    urlRequest.CompareVideoCallback = CompareHDVideo;
            }
            else
            {
                // A null request fails immediately through the false branch without touching the
                // error output.
                videoUrl.Value = null;
                ExecuteOnFalse();
            }
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            if(urlRequest.IsDone)
            {
                if(!urlRequest.HasError)
                {
                    videoUrl.Value = urlRequest.Url;
                    error.Value = null;
                    ExecuteOnTrue();
                }
                else
                {
                    videoUrl.Value = null;
                    error.Value = urlRequest.Error;
                    ExecuteOnFalse();
                }
            }
        }

        /// <summary>
        /// Negated comparison orders higher resolutions first: with a at 1080 and b at 720,
        /// CompareTo gives a positive value, negated to negative, so a sorts ahead of b.
        /// </summary>
        private static int CompareHDVideo(VideoInfo a, VideoInfo b)
        {
            return -a.Resolution.CompareTo(b.Resolution);
        }
    }
}
