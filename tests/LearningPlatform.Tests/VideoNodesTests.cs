/*
 * Drives video player and YouTube script nodes through hosted scripts, then checks what they read
 * back and which branch they take. Each test builds a flow started by the screen-activation event,
 * hosts it and activates a screen. Step appends nodes and registers a probe text for each expected
 * value, and AssertProbes compares the probe texts afterwards. Boolean results are checked through
 * branch outputs: the closing text node is reached only if every branch took its named output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Video.Youtube;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, since they share the scene and static
    /// state.
    /// </summary>
    [Collection("Engine")]
    public class VideoNodesTests
    {
        const string Activated = "Screens.ScriptingNodes.ScreenActivatedEvent";
        const string V = "Video.CalmScript.";

        readonly Transform probes;
        /// <summary>
        /// Each probe text, the string it should show, and the node name for the failure message.
        /// </summary>
        readonly List<(Text text, string expected, string node)> expectations = new List<(Text, string, string)>();
        ScriptDefinition script;
        /// <summary>
        /// Counter for node ids n0, n1 and so on; xUnit builds a new instance per test, so it
        /// restarts at zero.
        /// </summary>
        int count;

        /// <summary>
        /// Two screens let a test activate a second one for a second run; probe texts sit under
        /// Probes so nodes reach them as Probes/name.
        /// </summary>
        public VideoNodesTests()
        {
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
            CalmScene.AddScreen("screen_B");
            probes = new GameObject("Probes").transform;
        }

        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        /// <summary>
        /// A Text named name under the Probes object, reachable by the path Probes/name.
        /// </summary>
        Text Probe(string name) { return MvvmScene.Child<Text>(name, probes); }

        /// <summary>The next node of the flow; a branch node continues on the given output; a probe shows its result.</summary>
        string Step(string node, Dictionary<string, object> ports = null, object expected = null, string output = null)
        {
            // Probe node and probe text names derive from the id: node n3 is shown by probe node
            // pn3 in Probes/Pn3.
            string id = "n" + count++;
            // Names with a dot are full type names from other namespaces; the rest get the video
            // namespace prefix.
            if (output != null) script.Then(id, node.Contains('.') ? node : V + node, ports, output);
            else script.Then(id, node.Contains('.') ? node : V + node, ports);
            // Expected values are compared as text through ToString, so 2f must show as 2 and an
            // enum as its member name.
            if (expected != null)
            {
                expectations.Add((Probe("P" + id), expected.ToString(), node));
                script.Probe("p" + id, id, "Probes/P" + id);
            }
            return id;
        }

        void AssertProbes()
        {
            foreach (var probe in expectations) Assert.True(probe.expected == probe.text.text, probe.node + " gave " + probe.text.text);
        }

        [Fact]
        public void VideoPlayerNodesSetPrepareStepAndPlayThePlayerAndReadItBack()
        {
            // A 2 s clip: 60 frames at 30 frames per second, with two audio tracks whose channel
            // counts and language codes the track calls read back.
            VideoPlayer video = MvvmScene.Player("Video", new VideoClip(320, 240, 60, 30, new ushort[] { 2, 6 }, new[] { "en", "fr" }) { name = "Story" });
            VideoPlayer other = MvvmScene.Player("Other", null);
            // Only Other has a target texture, so copying it to Video shows the set node takes its
            // value from a data link.
            other.targetTexture = new RenderTexture { name = "Screen Texture" };
            new GameObject("Cam", typeof(Camera));
            new GameObject("Screen", typeof(Renderer));
            new GameObject("Voice", typeof(AudioSource));
            const string P = "videoPlayer", Video = "Video", Other = "Other";

            script = new ScriptDefinition().Then("activated", Activated);
            Step("VideoPlayerSetIsLooping", Ports(P, Video, "isLooping", true));
            // No expected value: the node continues only on its true output, so a false result
            // stops the flow before the closing text node.
            Step("VideoPlayerGetIsLooping", Ports(P, Video), null, "true");
            Step("VideoPlayerSetPlaybackSpeed", Ports(P, Video, "playbackSpeed", 2));
            Step("VideoPlayerGetPlaybackSpeed", Ports(P, Video), 2f);
            Step("VideoPlayerSetTimeSource", Ports(P, Video, "timeSource", "GameTimeSource"));
            Step("VideoPlayerGetTimeSource", Ports(P, Video), VideoTimeSource.GameTimeSource);
            Step("VideoPlayerSetAspectRatio", Ports(P, Video, "aspectRatio", "Stretch"));
            Step("VideoPlayerGetAspectRatio", Ports(P, Video), VideoAspectRatio.Stretch);
            Step("VideoPlayerSetAudioOutputMode", Ports(P, Video, "audioOutputMode", "AudioSource"));
            Step("VideoPlayerGetAudioOutputMode", Ports(P, Video), VideoAudioOutputMode.AudioSource);
            // Direct volume can't be set while output goes to an audio source, and can once the
            // mode is Direct.
            Step("VideoPlayerGetCanSetDirectAudioVolume", Ports(P, Video), null, "false");
            Step("VideoPlayerSetAudioOutputMode", Ports(P, Video, "audioOutputMode", "Direct"));
            Step("VideoPlayerGetCanSetDirectAudioVolume", Ports(P, Video), null, "true");
            Step("VideoPlayerSetRenderMode", Ports(P, Video, "renderMode", "RenderTexture"));
            Step("VideoPlayerGetRenderMode", Ports(P, Video), VideoRenderMode.RenderTexture);
            Step("VideoPlayerSetTargetCamera", Ports(P, Video, "targetCamera", "Cam"));
            Step("VideoPlayerGetTargetCamera", Ports(P, Video), "Cam (UnityEngine.Camera)");
            Step("VideoPlayerSetTargetCameraAlpha", Ports(P, Video, "targetCameraAlpha", 0.5));
            Step("VideoPlayerGetTargetCameraAlpha", Ports(P, Video), 0.5f);
            Step("VideoPlayerSetTargetMaterialRenderer", Ports(P, Video, "targetMaterialRenderer", "Screen"));
            Step("VideoPlayerGetTargetMaterialRenderer", Ports(P, Video), "Screen (UnityEngine.Renderer)");
            Step("VideoPlayerSetTargetMaterialProperty", Ports(P, Video, "targetMaterialProperty", "_BaseMap"));
            Step("VideoPlayerGetTargetMaterialProperty", Ports(P, Video), "_BaseMap");
            // This get node has no probe; a data link feeds its result into the next set node's
            // targetTexture input.
            string texture = Step("VideoPlayerGetTargetTexture", Ports(P, Other));
            script.Data(texture, Step("VideoPlayerSetTargetTexture", Ports(P, Video)), "targetTexture");
            Step("VideoPlayerGetTargetTexture", Ports(P, Video), "Screen Texture (UnityEngine.RenderTexture)");
            Step("VideoPlayerSetPlayOnAwake", Ports(P, Video, "playOnAwake", false));
            Step("VideoPlayerGetPlayOnAwake", Ports(P, Video), null, "false");
            Step("VideoPlayerSetWaitForFirstFrame", Ports(P, Video, "waitForFirstFrame", false));
            Step("VideoPlayerGetWaitForFirstFrame", Ports(P, Video), null, "false");
            Step("VideoPlayerSetSkipOnDrop", Ports(P, Video, "skipOnDrop", false));
            Step("VideoPlayerGetSkipOnDrop", Ports(P, Video), null, "false");
            Step("VideoPlayerGetCanSetSkipOnDrop", Ports(P, Video), null, "true");
            Step("VideoPlayerSetSendFrameReadyEvents", Ports(P, Video, "sendFrameReadyEvents", true));
            Step("VideoPlayerGetSendFrameReadyEvents", Ports(P, Video), null, "true");
            Step("VideoPlayerSetControlledAudioTrackCount", Ports(P, Video, "controlledAudioTrackCount", 2));
            Step("VideoPlayerGetControlledAudioTrackCount", Ports(P, Video), 2);
            Step("VideoPlayerGetControlledAudioTrackMaxCount", null, 64);
            Step("VideoPlayerSetSource", Ports(P, Other, "source", "Url"));
            Step("VideoPlayerGetSource", Ports(P, Other), VideoSource.Url);
            Step("VideoPlayerSetUrl", Ports(P, Other, "url", "http://localhost/story.mp4"));
            Step("VideoPlayerGetUrl", Ports(P, Other), "http://localhost/story.mp4");
            string clip = Step("VideoPlayerGetClip", Ports(P, Video));
            script.Data(clip, Step("VideoPlayerSetClip", Ports(P, Other)), "clip");
            Step("VideoPlayerGetClip", Ports(P, Other), "Story (UnityEngine.Video.VideoClip)");
            Step("VideoPlayerGetAudioTrackCount", Ports(P, Video), 2);
            Step("VideoPlayerGetFrameCount", Ports(P, Video), 60);
            Step("VideoPlayerGetFrameRate", Ports(P, Video), 30f);
            Step("VideoPlayerGetIsPrepared", Ports(P, Video), null, "false");
            Step("VideoPlayerCallPrepare", Ports(P, Video));
            Step("VideoPlayerGetIsPrepared", Ports(P, Video), null, "true");
            Step("VideoPlayerGetTexture", Ports(P, Video), "Video (UnityEngine.Texture)");
            Step("VideoPlayerGetCanSetTime", Ports(P, Video), null, "true");
            Step("VideoPlayerGetCanStep", Ports(P, Video), null, "true");
            Step("VideoPlayerGetCanSetPlaybackSpeed", Ports(P, Video), null, "true");
            Step("VideoPlayerGetCanSetTimeSource", Ports(P, Video), null, "true");
            // Track 1 is disabled while track 0 keeps its enabled state, so the two reads take
            // opposite branches.
            Step("VideoPlayerCallEnableAudioTrack", Ports(P, Video, "trackIndex", 1, "enabled", false));
            Step("VideoPlayerCallIsAudioTrackEnabled", Ports(P, Video, "trackIndex", 1), null, "false");
            Step("VideoPlayerCallIsAudioTrackEnabled", Ports(P, Video, "trackIndex", 0), null, "true");
            Step("VideoPlayerCallGetAudioChannelCount", Ports(P, Video, "trackIndex", 1), 6);
            Step("VideoPlayerCallGetAudioLanguageCode", Ports(P, Video, "trackIndex", 1), "fr");
            Step("VideoPlayerCallSetDirectAudioMute", Ports(P, Video, "trackIndex", 0, "mute", true));
            Step("VideoPlayerCallGetDirectAudioMute", Ports(P, Video, "trackIndex", 0), null, "true");
            Step("VideoPlayerCallSetDirectAudioVolume", Ports(P, Video, "trackIndex", 0, "volume", 0.25));
            Step("VideoPlayerCallGetDirectAudioVolume", Ports(P, Video, "trackIndex", 0), 0.25f);
            Step("VideoPlayerCallSetTargetAudioSource", Ports(P, Video, "trackIndex", 0, "source", "Voice"));
            Step("VideoPlayerCallGetTargetAudioSource", Ports(P, Video, "trackIndex", 0), "Voice (UnityEngine.AudioSource)");
            // Time and frame convert at 30 frames per second: 1 s gives frame 30, frame 45 gives
            // 1.5 s, and a step then reaches 46.
            Step("VideoPlayerSetTime", Ports(P, Video, "time", 1));
            Step("VideoPlayerGetTime", Ports(P, Video), 1f);
            Step("VideoPlayerGetFrame", Ports(P, Video), 30);
            Step("VideoPlayerSetFrame", Ports(P, Video, "frame", 45));
            Step("VideoPlayerGetTime", Ports(P, Video), 1.5f);
            Step("VideoPlayerCallStepForward", Ports(P, Video));
            Step("VideoPlayerGetFrame", Ports(P, Video), 46);
            Step("VideoPlayerCallPlay", Ports(P, Video));
            Step("VideoPlayerGetIsPlaying", Ports(P, Video), null, "true");
            Text ended = Probe("Ended");
            // Writes ended only if every earlier branch took its named output.
            script.Then("ended", "TextSetText", Ports("text", "Probes/Ended", "text_2", "ended"));
            ScriptComponent first = CalmScene.Host(script.ToString());

            CalmScene.Activate("screen_A");
            // Ended proves the whole chain ran, branch checks included; AssertProbes then checks
            // the shown values.
            Assert.Equal("ended", ended.text);
            AssertProbes();

            // Twice the speed on game time: 15 frames of 1/30 s play 1 s of the 2 s clip, which loops.
            double start = video.time;
            Engine.RunFrames(15);
            // The modulo covers the wrap at 2 s: from about 1.533 s, frame 46, the expected time
            // is about 0.533 s, compared to three decimals.
            Assert.Equal((start + 1.0) % 2.0, video.time, 3);

            // Removing the first host, its expectations and the Ended text leaves only the second
            // script's results to check.
            UnityEngine.Object.DestroyImmediate(first.gameObject);
            expectations.Clear();
            ended.text = "";
            // The counter keeps running, so the second script's node ids and probe names don't
            // clash with the first ones.
            script = new ScriptDefinition().Then("activated", Activated);
            Step("VideoPlayerCallPause", Ports(P, Video));
            Step("VideoPlayerGetIsPlaying", Ports(P, Video), null, "false");
            // Stop, unlike pause, resets the player: it is no longer prepared and its time returns
            // to 0.
            Step("VideoPlayerCallStop", Ports(P, Video));
            Step("VideoPlayerGetIsPrepared", Ports(P, Video), null, "false");
            Step("VideoPlayerGetTime", Ports(P, Video), 0f);
            script.Then("ended", "TextSetText", Ports("text", "Probes/Ended", "text_2", "ended"));
            CalmScene.Host(script.ToString());

            CalmScene.Activate("screen_B");
            Assert.Equal("ended", ended.text);
            AssertProbes();
            Engine.RunFrames(5);
            Assert.Equal(0.0, video.time);
            Assert.False(video.isPlaying);
        }

        [Fact]
        public void EachVideoPlayerEventNodeRunsItsFlowWhenThePlayerRaisesIt()
        {
            // 15 frames at 30 per second make a 0.5 s clip, short enough to end within the frame
            // limit below.
            VideoPlayer video = MvvmScene.Player("Video", new VideoClip(320, 240, 15, 30));
            // A GUID in the file name keeps the file from existing, so preparing the broken player
            // fails.
            VideoPlayer broken = MvvmScene.Player("Broken", null);
            broken.source = VideoSource.Url;
            broken.url = Path.Combine(Path.GetTempPath(), "no such video " + Guid.NewGuid() + ".mp4");
            script = new ScriptDefinition();
            var texts = new Dictionary<string, Text>();
            // Each event node flows into a text node writing the event's name into its own probe;
            // only the error event watches the broken player.
            foreach (string e in new[] { "Started", "PrepareCompleted", "LoopPointReached", "SeekCompleted", "ErrorReceived" })
            {
                texts[e] = Probe(e);
                script.Node(e, V + "Events.VideoPlayer" + e + "Event", Ports("videoPlayer", e == "ErrorReceived" ? "Broken" : "Video"))
                    .Node("show" + e, "TextSetText", Ports("text", "Probes/" + e, "text_2", e)).Flow(e, "show" + e);
            }
            // The error event's message output replaces the constant text, so that probe shows the
            // message, not the event name.
            script.Data("ErrorReceived", "showErrorReceived", "text_2", "message");
            CalmScene.Host(script.ToString());

            // Two frames let playback start and preparation complete, but playing raises no seek
            // event.
            video.Play();
            Engine.RunFrames(2);
            Assert.Equal("Started", texts["Started"].text);
            Assert.Equal("PrepareCompleted", texts["PrepareCompleted"].text);
            Assert.Empty(texts["SeekCompleted"].text);

            video.time = 0.25;
            Engine.RunFrames(1);
            Assert.Equal("SeekCompleted", texts["SeekCompleted"].text);
            Assert.Empty(texts["LoopPointReached"].text);

            // RunUntil runs at most 30 frames, 1 s, and reports whether the player stopped; from
            // 0.25 s only about 8 frames remain before the 0.5 s end.
            Assert.True(Engine.RunUntil(() => !video.isPlaying, 30));
            Assert.Equal("LoopPointReached", texts["LoopPointReached"].text);
            Assert.Empty(texts["ErrorReceived"].text);

            broken.Play();
            Engine.RunFrames(2);
            Assert.StartsWith("Can't read the video at ", texts["ErrorReceived"].text);
            Assert.False(broken.isPrepared);
        }

        [Fact]
        public void YoutubeNodesGiveTheIdPagesAndStreamUrlOrTakeTheFailurePath()
        {
            Text page = Probe("Page"), thumbnail = Probe("Thumbnail"), hd = Probe("HD"), sd = Probe("SD"), error = Probe("Error"), noId = Probe("NoId");
            // The main chain reads the id from a URL with extra parameters and a fragment, then
            // the page, thumbnail and two stream URLs; a false result from hd routes its error to
            // the Error probe. A second chain takes the false path because the trending page URL
            // holds no id.
            script = new ScriptDefinition()
                .Then("activated", Activated)
                .Then("id", V + "YoutubeAPICallGetVideoID", Ports("videoUrl", "https://www.youtube.com/watch?feature=share&v=dQw4w9WgXcQ#t=30"))
                .Then("page", V + "YoutubeAPICallGetVideoPageUrl").Data("id", "page", "videoID", "videoID")
                .Probe("showPage", "page", "Probes/Page", "videoPageUrl")
                .Then("thumbnail", V + "YoutubeAPICallGetVideoThumbnailUrl").Data("id", "thumbnail", "videoID", "videoID")
                .Probe("showThumbnail", "thumbnail", "Probes/Thumbnail", "thumbnailUrl")
                .Then("hd", V + "YoutubeAPICallGetVideoUrl", Ports("preferHD", true), "true").Data("id", "hd", "videoID", "videoID")
                .Probe("showHD", "hd", "Probes/HD", "videoUrl")
                .Then("sd", V + "YoutubeAPICallGetVideoUrl", null, "true").Data("id", "sd", "videoID", "videoID")
                .Probe("showSD", "sd", "Probes/SD", "videoUrl")
                .Node("showError", "TextSetText", Ports("text", "Probes/Error")).Flow("hd", "showError", "false").Data("hd", "showError", "text_2", "error")
                .Node("noId", V + "YoutubeAPICallGetVideoID", Ports("videoUrl", "https://www.youtube.com/feed/trending")).Flow("activated", "noId")
                .Node("noUrl", V + "YoutubeAPICallGetVideoUrl").Flow("noId", "noUrl").Data("noId", "noUrl", "videoID", "videoID")
                .Node("showNoId", "TextSetText", Ports("text", "Probes/NoId", "text_2", "no video")).Flow("noUrl", "showNoId", "false");
            CalmScene.Host(script.ToString());
            // The service address is static, so it is saved here and restored in finally for the
            // tests that follow.
            string serviceUrl = YoutubeAPI.ServiceUrl;
            try
            {
                // A local service answers the stream requests; disposing it makes the second
                // activation's request fail.
                using (var service = YoutubeService.VideoService.Start())
                {
                    YoutubeAPI.ServiceUrl = service.BaseAddress;
                    CalmScene.Activate("screen_A");
                    // The requests finish over several frames; sd comes last in the chain, so its
                    // text marks the end of the first run.
                    Assert.True(Boot.FramesUntil(() => sd.text != ""));
                }
                Assert.Equal("https://www.youtube.com/watch?v=dQw4w9WgXcQ", page.text);
                Assert.Equal("https://img.youtube.com/vi/dQw4w9WgXcQ/hqdefault.jpg", thumbnail.text);
                // Asking for HD gives resolution 1080, while the sd node without preferHD gets
                // 144.
                Assert.Equal(YoutubeAPI.ServiceUrl + "videoplayback?video_id=dQw4w9WgXcQ&resolution=1080", hd.text);
                Assert.Equal(YoutubeAPI.ServiceUrl + "videoplayback?video_id=dQw4w9WgXcQ&resolution=144", sd.text);
                Assert.Equal("no video", noId.text);
                Assert.Empty(error.text);

                // The service is gone now: the request fails and the error comes out of the false path.
                CalmScene.Activate("screen_B");
                // The same host runs its flow again on this activation; the wait ends once the
                // failed hd request writes its error.
                Assert.True(Boot.FramesUntil(() => error.text != ""));
            }
            finally
            {
                YoutubeAPI.ServiceUrl = serviceUrl;
            }
        }

        [Fact]
        public void YoutubeApiFindsTheVideoIdInEachUrlFormAndRejectsOthers()
        {
            const string Id = "a_B-3c4D5e6";
            // Accepted: v anywhere in the query, no scheme, the mobile host, short links, embed
            // and v paths, padding spaces and an upper-case host.
            foreach (string url in new[]
            {
                "https://www.youtube.com/watch?v=" + Id, "http://youtube.com/watch?list=x&v=" + Id + "&t=4", "www.youtube.com/watch?v=" + Id,
                "https://m.youtube.com/watch?v=" + Id, "https://youtu.be/" + Id, "youtu.be/" + Id + "?t=10", " https://www.youtube.com/embed/" + Id + " ",
                "https://www.youtube.com/v/" + Id + "#frag", "HTTPS://WWW.YOUTUBE.COM/watch?v=" + Id,
            })
                Assert.True(Id == YoutubeAPI.GetVideoID(url), url);

            // Rejected: null, empty, a bare id, wrong-length ids, other hosts, a query without v
            // and a user path.
            foreach (string url in new[]
            {
                null, "", Id, "https://www.youtube.com/watch?v=short", "https://www.youtube.com/watch?v=" + Id + "x", "https://vimeo.com/" + Id,
                "https://www.youtube.com/watch?list=" + Id, "https://notyoutube.com/watch?v=" + Id, "https://www.youtube.com/user/" + Id,
            })
                Assert.True(YoutubeAPI.GetVideoID(url) == null, url);

            // GetVideoPageUrl trims and accepts a bare id but rejects a full link, the reverse of
            // GetVideoID.
            Assert.Equal("https://www.youtube.com/watch?v=" + Id, YoutubeAPI.GetVideoPageUrl(" " + Id + " "));
            Assert.Null(YoutubeAPI.GetVideoPageUrl("https://youtu.be/" + Id));
            Assert.Null(YoutubeAPI.GetVideoThumbnailUrl("bad id"));
            Assert.Null(YoutubeAPI.GetVideoUrl(null));
        }
    }
}
