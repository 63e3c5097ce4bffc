using System;
using System.Net.Http;
using System.Threading.Tasks;
using Utils;

namespace Video.Youtube
{
    /// <summary>
    /// A request for the URL of a stream of a video. The video service answers with the streams of the video; when
    /// the answer is in, the streams are ordered with <see cref="CompareVideoCallback"/> (by default the lowest
    /// resolution first) and the first one is picked.
    /// </summary>
    public sealed class VideoUrlRequest
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Task<string> download;
        private bool isDone;
        private string url;
        private string error;

        internal VideoUrlRequest(string requestUrl)
        {
            download = client.GetStringAsync(requestUrl);
        }

        /// <summary>
        /// Orders the streams of the video; the first one is picked. Set it before the request is done.
        /// </summary>
        public Comparison<VideoInfo> CompareVideoCallback { get; set; }

        public bool IsDone
        {
            get
            {
                if(!isDone && download.IsCompleted)
                    Finish();

                return isDone;
            }
        }

        public bool HasError { get { return IsDone && error != null; } }

        /// <summary>
        /// The URL of the picked stream, once the request is done without error.
        /// </summary>
        public string Url { get { return IsDone ? url : null; } }

        public string Error { get { return IsDone ? error : null; } }

        private void Finish()
        {
            isDone = true;
            if(download.Status != TaskStatus.RanToCompletion)
            {
                error = download.Exception != null ? download.Exception.GetBaseException().Message : "The request was cancelled.";
                return;
            }

            VideoInfo[] videos;
            try
            {
                videos = Json.Deserialize<VideoInfoList>(download.Result).streams;
            }
            catch(Exception e)
            {
                error = "The video service gave an invalid answer: " + e.Message;
                return;
            }

            if(videos == null || videos.Length == 0)
            {
                error = "The video has no streams.";
                return;
            }

            Array.Sort(videos, CompareVideoCallback ?? CompareVideo);
            url = videos[0].Url;
        }

        private static int CompareVideo(VideoInfo a, VideoInfo b)
        {
            return a.Resolution.CompareTo(b.Resolution);
        }

        private sealed class VideoInfoList
        {
            public VideoInfo[] streams = null;
        }
    }
}
