// Stand-in for Unity's VideoPlayer: keeps its settings and its playback state, and advances the playback time with
// the frames of the stand-in's loop, raising Unity's events (started, prepareCompleted, loopPointReached,
// seekCompleted, errorReceived). It decodes and draws nothing: a clip gives the length (its frames and frame rate);
// a URL names a file that must exist (an http(s) URL is taken as it is) and has no known length, unless the file is
// a stand-in video file (JSON of the clip's figures, as VideoClip reads one).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public new event EventHandler started; // hides the stand-in's own Component.started flag
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;

        VideoSource contentSource;
        VideoClip contentClip;
        VideoClip urlClip; // the length a stand-in video file at the URL gives
        string contentUrl = string.Empty;
        ushort controlledTracks = 1;
        bool preparing, prepared, playing, seekPending;
        double currentTime;
        Texture frameTexture;
        readonly Dictionary<ushort, bool> disabledTracks = new Dictionary<ushort, bool>();
        readonly Dictionary<ushort, bool> mutedTracks = new Dictionary<ushort, bool>();
        readonly Dictionary<ushort, float> trackVolumes = new Dictionary<ushort, float>();
        readonly Dictionary<ushort, AudioSource> trackSources = new Dictionary<ushort, AudioSource>();

        public static ushort controlledAudioTrackMaxCount { get { return 64; } }

        public VideoSource source { get { return contentSource; } set { contentSource = value; Unload(); } }
        public VideoClip clip { get { return contentClip; } set { contentClip = value; Unload(); } }
        public string url { get { return contentUrl; } set { contentUrl = value ?? string.Empty; Unload(); } }

        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoTimeSource timeSource { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";

        public bool isPrepared { get { return prepared; } }
        public bool isPlaying { get { return playing; } }
        public Texture texture { get { return prepared ? frameTexture : null; } }

        public bool canSetTime { get { return frameCount > 0; } }
        public bool canStep { get { return frameCount > 0; } }
        public bool canSetPlaybackSpeed { get { return true; } }
        public bool canSetSkipOnDrop { get { return true; } }
        public bool canSetTimeSource { get { return true; } }
        public bool canSetDirectAudioVolume { get { return audioOutputMode == VideoAudioOutputMode.Direct; } }

        public ulong frameCount { get { return Playing != null ? Playing.frameCount : 0; } }
        public float frameRate { get { return Playing != null ? (float)Playing.frameRate : 0f; } }
        /// <summary>
        /// Unity reports the tracks of a URL source once its preparation completes; this stub gives
        /// 0 for any URL, prepared or not.
        /// </summary>
        public ushort audioTrackCount { get { return ClipContent ? contentClip.audioTrackCount : (ushort)0; } }

        public ushort controlledAudioTrackCount
        {
            get { return controlledTracks; }
            set { controlledTracks = Math.Min(value, controlledAudioTrackMaxCount); }
        }

        public double time
        {
            get { return currentTime; }
            set
            {
                currentTime = Math.Max(0, Length > 0 ? Math.Min(value, Length) : value);
                seekPending = true;
            }
        }

        public long frame
        {
            get { return prepared ? (long)Math.Floor(currentTime * frameRate + 1e-9) : -1; }
            set { if (frameRate > 0) time = value / (double)frameRate; }
        }

        bool ClipContent { get { return contentSource == VideoSource.VideoClip && contentClip != null; } }
        bool HasContent { get { return contentSource == VideoSource.VideoClip ? contentClip != null : contentUrl.Length > 0; } }
        VideoClip Playing { get { return ClipContent ? contentClip : contentSource == VideoSource.Url ? urlClip : null; } }
        double Length { get { return Playing != null ? Playing.length : 0; } }

        public void Prepare()
        {
            if (!prepared && HasContent) preparing = true;
        }

        public void Play()
        {
            if (playing || !HasContent) return;
            if (Length > 0 && currentTime >= Length) currentTime = 0;
            playing = true;
            if (prepared) started?.Invoke(this);
            else Prepare();
        }

        public void Pause()
        {
            playing = false;
        }

        public void Stop()
        {
            Unload();
        }

        public void StepForward()
        {
            if (prepared && canStep) frame = frame + 1;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { disabledTracks[trackIndex] = !enabled; }
        public bool IsAudioTrackEnabled(ushort trackIndex) { return !(disabledTracks.TryGetValue(trackIndex, out bool disabled) && disabled); }
        /// <summary>
        /// As with audioTrackCount, a URL source gives 0 channels and an empty language code here,
        /// where Unity reads them from the prepared source.
        /// </summary>
        public ushort GetAudioChannelCount(ushort trackIndex) { return ClipContent ? contentClip.GetAudioChannelCount(trackIndex) : (ushort)0; }
        public string GetAudioLanguageCode(ushort trackIndex) { return ClipContent ? contentClip.GetAudioLanguage(trackIndex) : string.Empty; }
        public bool GetDirectAudioMute(ushort trackIndex) { return mutedTracks.TryGetValue(trackIndex, out bool mute) && mute; }
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { mutedTracks[trackIndex] = mute; }
        public float GetDirectAudioVolume(ushort trackIndex) { return trackVolumes.TryGetValue(trackIndex, out float volume) ? volume : 1f; }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { trackVolumes[trackIndex] = Mathf.Clamp01(volume); }
        public AudioSource GetTargetAudioSource(ushort trackIndex) { return trackSources.TryGetValue(trackIndex, out AudioSource s) ? s : null; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { trackSources[trackIndex] = source; }

        void Start()
        {
            if (playOnAwake) Play();
        }

        void Update()
        {
            if (preparing)
            {
                preparing = false;
                string error = Open();
                if (error != null)
                {
                    playing = false;
                    errorReceived?.Invoke(this, error);
                    return;
                }
                prepared = true;
                prepareCompleted?.Invoke(this);
                if (playing) started?.Invoke(this);
                return;
            }

            if (seekPending)
            {
                seekPending = false;
                seekCompleted?.Invoke(this);
            }

            if (!playing || !prepared) return;
            float step = timeSource == VideoTimeSource.GameTimeSource ? Time.deltaTime : Time.unscaledDeltaTime;
            currentTime += step * playbackSpeed;
            if (Length > 0 && currentTime >= Length)
            {
                if (isLooping) currentTime %= Length;
                else
                {
                    currentTime = Length;
                    playing = false;
                }
                loopPointReached?.Invoke(this);
            }
        }

        string Open()
        {
            if (!ClipContent)
            {
                string path = contentUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(contentUrl).LocalPath : contentUrl;
                bool remote = path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
                if (!remote && !File.Exists(path)) return "Can't read the video at " + contentUrl + ".";
                urlClip = remote ? null : StandInVideoFile(path);
            }
            frameTexture = new Texture { name = name, width = ClipContent ? (int)contentClip.width : 0, height = ClipContent ? (int)contentClip.height : 0 };
            return null;
        }

        static VideoClip StandInVideoFile(string path)
        {
            try { return VideoClip.Read(path); }
            catch (Exception) { return null; } // not a stand-in video file: no known length
        }

        void Unload()
        {
            playing = false;
            preparing = false;
            prepared = false;
            seekPending = false;
            currentTime = 0;
        }
    }
}
