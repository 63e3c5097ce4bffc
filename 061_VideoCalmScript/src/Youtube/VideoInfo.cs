namespace Video.Youtube
{
    /// <summary>
    /// A stream of a video, as the video service lists it.
    /// </summary>
    public sealed class VideoInfo
    {
        private string url = null;
        private int resolution = 0;

        /// <summary>
        /// The URL the stream plays from.
        /// </summary>
        public string Url { get { return url; } }

        /// <summary>
        /// The vertical resolution of the stream in lines (e.g. 720).
        /// </summary>
        public int Resolution { get { return resolution; } }
    }
}
