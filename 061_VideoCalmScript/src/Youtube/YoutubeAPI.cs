using System.Text.RegularExpressions;

namespace Video.Youtube
{
    /// <summary>
    /// Youtube helpers: the ID of a video from its URL, the page and thumbnail URLs of a video, and requests to the
    /// video service for the URL of a stream of a video.
    /// </summary>
    public static class YoutubeAPI
    {
        /// <summary>
        /// Base address of the video service that lists the streams of a video.
        /// </summary>
        public static string ServiceUrl = "http://localhost:8080/";

        private static readonly Regex VideoIDPattern = new Regex(@"^[A-Za-z0-9_-]{11}$");

        // youtube.com/watch?v=ID (the v parameter anywhere in the query), youtube.com/embed/ID, youtube.com/v/ID and
        // youtu.be/ID, with or without scheme and www./m. prefix.
        private static readonly Regex VideoUrlPattern = new Regex(
            @"^(?:https?://)?(?:www\.|m\.)?(?:youtube\.com/(?:watch\?(?:[^#]*&)?v=|embed/|v/)|youtu\.be/)([A-Za-z0-9_-]{11})(?:[&?#/].*)?$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns the ID of the video a Youtube video URL points to, or null if the URL holds no video ID.
        /// </summary>
        public static string GetVideoID(string url)
        {
            if(string.IsNullOrEmpty(url))
                return null;

            System.Text.RegularExpressions.Match match = VideoUrlPattern.Match(url.Trim());
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// Returns the page URL of the video with the ID, or null if the ID is not a video ID.
        /// </summary>
        public static string GetVideoPageUrl(string id)
        {
            id = FixVideoID(id);
            return id != null ? "https://www.youtube.com/watch?v=" + id : null;
        }

        /// <summary>
        /// Returns the URL of the thumbnail picture of the video with the ID, or null if the ID is not a video ID.
        /// </summary>
        public static string GetVideoThumbnailUrl(string id)
        {
            id = FixVideoID(id);
            return id != null ? "https://img.youtube.com/vi/" + id + "/hqdefault.jpg" : null;
        }

        /// <summary>
        /// Starts asking the video service for the streams of the video with the ID; the request picks the URL of
        /// one of them. Returns null if the ID is not a video ID.
        /// </summary>
        public static VideoUrlRequest GetVideoUrl(string id)
        {
            id = FixVideoID(id);
            if(id == null)
                return null;

            return new VideoUrlRequest(ServiceUrl.TrimEnd('/') + "/get_video_info?video_id=" + id);
        }

        private static string FixVideoID(string id)
        {
            id = id != null ? id.Trim() : null;
            return id != null && VideoIDPattern.IsMatch(id) ? id : null;
        }
    }
}
