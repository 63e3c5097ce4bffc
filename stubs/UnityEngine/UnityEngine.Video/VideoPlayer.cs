// Stand-in for Unity's VideoPlayer: plays its clip with no output. Prepare completes on the next frame; while playing,
// the time advances with the frames, and at the clip's end the player loops or stops. It raises prepareCompleted,
// started, loopPointReached, seekCompleted and errorReceived as the player does.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public new event EventHandler started; // hides the stand-in's own Component.started flag
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;

        double currentTime;
        bool preparing, startPending;

        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public bool canSetTime { get { return clip != null; } }
        public bool canStep { get { return clip != null; } }
        public bool canSetPlaybackSpeed { get { return clip != null; } }

        public ulong frameCount { get { return clip != null ? clip.frameCount : 0; } }
        public float frameRate { get { return clip != null ? (float)clip.frameRate : 0f; } }
        public long frame { get { return isPrepared ? Math.Min((long)(currentTime * frameRate + 1e-6), (long)frameCount - 1) : -1; } }

        public double time
        {
            get { return currentTime; }
            set
            {
                if (!canSetTime) return;
                currentTime = Math.Max(0, Math.Min(value, clip.length));
                seekCompleted?.Invoke(this);
            }
        }

        public void Prepare()
        {
            if (isPrepared || preparing) return;
            if (clip == null)
            {
                errorReceived?.Invoke(this, "VideoPlayer has no clip to play.");
                return;
            }
            preparing = true;
        }

        public void Play()
        {
            if (isPlaying) return;
            Prepare();
            if (!isPrepared && !preparing) return;
            isPlaying = true;
            startPending = true;
            if (isPrepared) BeginPlayback();
        }

        public void Pause() { isPlaying = false; startPending = false; }

        public void Stop()
        {
            isPlaying = isPrepared = preparing = startPending = false;
            currentTime = 0;
        }

        public void StepForward()
        {
            if (!canStep) return;
            long next = frame + 1;
            isPlaying = startPending = preparing = false;
            isPrepared = true;
            currentTime = Math.Min(clip.length, next / (double)frameRate);
        }

        void BeginPlayback()
        {
            startPending = false;
            started?.Invoke(this);
        }

        void Update()
        {
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (startPending) BeginPlayback();
                return;
            }
            if (!isPlaying || clip == null) return;
            currentTime += Time.deltaTime;
            if (currentTime < clip.length) return;
            loopPointReached?.Invoke(this);
            if (isLooping) currentTime -= clip.length;
            else
            {
                currentTime = clip.length;
                isPlaying = false;
            }
        }
    }
}
