// Stand-in for the YouTube video service that Video.Youtube.YoutubeAPI asks for the streams of a video: an HTTP
// server on a free localhost port. GET /get_video_info?video_id=ID answers with the streams of the video, as JSON
// {"streams":[{"url":...,"resolution":...}]}: one stream for each resolution the service encodes, at a URL of this
// server that names the video and the resolution. A request without a well-formed video ID gets 400.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace YoutubeService
{
    public sealed class VideoService : IDisposable
    {
        static readonly int[] Resolutions = { 360, 720, 144, 1080 };
        static readonly Regex VideoId = new Regex("^[A-Za-z0-9_-]{11}$");

        readonly HttpListener listener = new HttpListener();

        VideoService(int port)
        {
            BaseAddress = "http://localhost:" + port + "/";
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The address the service answers on, ending in '/'.</summary>
        public string BaseAddress { get; }

        /// <summary>Starts the service on a free localhost port.</summary>
        public static VideoService Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new VideoService(port);
        }

        public void Dispose() { listener.Close(); }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            string id = context.Request.QueryString["video_id"];
            if (context.Request.Url.AbsolutePath != "/get_video_info") Send(context, 404, "{\"error\":\"not found\"}");
            else if (id == null || !VideoId.IsMatch(id)) Send(context, 400, "{\"error\":\"invalid video id\"}");
            else
            {
                var streams = Resolutions.Select(r => new { url = BaseAddress + "videoplayback?video_id=" + id + "&resolution=" + r, resolution = r });
                Send(context, 200, JsonSerializer.Serialize(new { streams }));
            }
        }

        static void Send(HttpListenerContext context, int status, string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
