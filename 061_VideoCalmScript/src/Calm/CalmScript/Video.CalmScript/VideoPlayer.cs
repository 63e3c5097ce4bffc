/*
 * Exposes read-only VideoPlayer properties as script nodes, each a sealed action whose OnExecuted
 * reads one property and either writes it to an output port or picks a true or false branch. Value
 * nodes take a player from their "videoPlayer" input, store the property in "result" (or a zero or
 * default value when the player is null), then call SetAsDone last. Boolean nodes derive from
 * BranchScriptAction instead, have no output port, and end by calling exactly one of ExecuteOnTrue
 * or ExecuteOnFalse, with a null player sent to the false branch after an error is logged. Only
 * the controlled-audio-track maximum node reads a static value and so needs no input.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
    #region Get

    /// <summary>
    /// Value node that copies the player's aspectRatio enum to its output. The null test goes
    /// through UnityEngine.Object's overloaded != operator, so a player whose object has been
    /// destroyed also takes the error path, not just a missing reference.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer AspectRatio", "Gets the aspect ratio from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-aspectRatio")]
    internal sealed class VideoPlayerGetAspectRatio : ScriptAction
    {
        /// <summary>
        /// Read once per execution through GetValue; every node here except the maximum-count one
        /// declares this same input port under the same name.
        /// </summary>
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("aspectRatio", "The resulting aspect ratio from the Video Player.")]
        private OutputPort<VideoAspectRatio> result = new OutputPort<VideoAspectRatio>();

        /// <summary>
        /// Both branches assign result, so a run with a null player overwrites whatever the port
        /// held from an earlier run instead of leaving a stale value in place.
        /// </summary>
        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.aspectRatio;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // default(VideoAspectRatio) is the enum's zero value, so downstream nodes cannot
                // tell it from a real reading of that same value; only the logged error marks the
                // failure.
                result.Value = default(VideoAspectRatio);
            }

            // SetAsDone follows the assignment on every path, so the output is already filled by
            // the time completion is signalled.
            SetAsDone();
        }
    }

    /// <summary>
    /// Same value-node shape as the aspect ratio node, returning the audioOutputMode enum.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer AudioOutputMode", "Gets the audio output mode from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-audioOutputMode")]
    internal sealed class VideoPlayerGetAudioOutputMode : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("audioOutputMode", "The resulting audio output mode from the Video Player.")]
        private OutputPort<VideoAudioOutputMode> result = new OutputPort<VideoAudioOutputMode>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.audioOutputMode;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // Falls back to the enum's zero value, indistinguishable in the output from a
                // player actually set to that mode.
                result.Value = default(VideoAudioOutputMode);
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Reports the player's audioTrackCount as an int output.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer AudioTrackCount", "Gets the audio track count from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-audioTrackCount")]
    internal sealed class VideoPlayerGetAudioTrackCount : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("audioTrackCount", "The resulting audio track count from the Video Player.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                // audioTrackCount is a ushort in Unity's API, so this cast only widens and never
                // loses data; for example, 2 tracks yields 2.
                result.Value = (int)obj.audioTrackCount;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // A null player yields 0, the same value a player with no audio tracks would give,
                // so only the log tells the two apart.
                result.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Branch node: instead of writing an output, it continues flow along the true or false path
    /// depending on canSetDirectAudioVolume. It never calls SetAsDone itself; each path ends in one
    /// ExecuteOn call.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer CanSetDirectAudioVolume", "Gets the can set direct audio volume from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-canSetDirectAudioVolume")]
    internal sealed class VideoPlayerGetCanSetDirectAudioVolume : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                // The nested if guarantees exactly one of the two branch calls runs per execution.
                if (obj.canSetDirectAudioVolume)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                // A missing player is routed to the false branch, so that path runs both for
                // "cannot set" and for "no player"; the error log is the only difference.
                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on canSetPlaybackSpeed, read at the moment OnExecuted runs; later changes to the
    /// player are not reflected until the node runs again.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer CanSetPlaybackSpeed", "Gets the can set playback speed from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-canSetPlaybackSpeed")]
    internal sealed class VideoPlayerGetCanSetPlaybackSpeed : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.canSetPlaybackSpeed)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                // Null input again resolves to false rather than stopping the flow, so the graph
                // keeps running past this node.
                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on canSetSkipOnDrop, following the same null-to-false rule as the other
    /// capability checks.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer CanSetSkipOnDrop", "Gets the can set skip on drop from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-canSetSkipOnDrop")]
    internal sealed class VideoPlayerGetCanSetSkipOnDrop : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.canSetSkipOnDrop)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on canSetTime; the property is sampled once per execution, before either branch
    /// is taken.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer CanSetTime", "Gets the can set time from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-canSetTime")]
    internal sealed class VideoPlayerGetCanSetTime : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.canSetTime)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on canSetTimeSource, with the same single-read, one-branch-per-run behaviour.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer CanSetTimeSource", "Gets the can set time source from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-canSetTimeSource")]
    internal sealed class VideoPlayerGetCanSetTimeSource : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.canSetTimeSource)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on canStep; a null player sends flow down the false path after logging.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer CanStep", "Gets the can step from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-canStep")]
    internal sealed class VideoPlayerGetCanStep : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.canStep)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Value node whose output is the player's clip, a reference-typed VideoClip.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer Clip", "Gets the clip from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-clip")]
    internal sealed class VideoPlayerGetClip : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("clip", "The resulting clip from the Video Player.")]
        private OutputPort<VideoClip> result = new OutputPort<VideoClip>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.clip;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // default(VideoClip) is null, so a missing player and a player whose clip property
                // is null both produce a null output; only the logged error separates them.
                result.Value = default(VideoClip);
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Reports controlledAudioTrackCount as an int.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer ControlledAudioTrackCount", "Gets the controlled audio track count from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-controlledAudioTrackCount")]
    internal sealed class VideoPlayerGetControlledAudioTrackCount : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("controlledAudioTrackCount", "The resulting controlled audio track count from the Video Player.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                // controlledAudioTrackCount is a ushort, so the cast widens without loss; 1
                // controlled track yields 1.
                result.Value = (int)obj.controlledAudioTrackCount;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // Zero here is the same as a real count of zero.
                result.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Takes no input port and has no null path, so it never logs and always produces a value.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer ControlledAudioTrackMaxCount", "Gets the controlled audio track max count from the Video Player.", UnityDocsFunction = "Video.VideoPlayer-controlledAudioTrackMaxCount")]
    internal sealed class VideoPlayerGetControlledAudioTrackMaxCount : ScriptAction
    {
        [ScriptPort("controlledAudioTrackMaxCount", "The resulting controlled audio track max count from the Video Player.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            // Reads the static property on the VideoPlayer type itself rather than on an instance;
            // the ushort result widens to int unchanged.
            result.Value = (int)VideoPlayer.controlledAudioTrackMaxCount;

            SetAsDone();
        }
    }

    /// <summary>
    /// Reports the current frame index as an int.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer Frame", "Gets the frame from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-frame")]
    internal sealed class VideoPlayerGetFrame : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("frame", "The resulting frame from the Video Player.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                // frame is a long in Unity's API, so this explicit cast narrows to 32 bits: 120
                // stays 120, but values outside int's range wrap in an unchecked context.
                result.Value = (int)obj.frame;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // The null fallback of 0 is also a valid frame index, so a 0 output does not by
                // itself show that the player was missing.
                result.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Reports the total frame count as an int.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer FrameCount", "Gets the frame count from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-frameCount")]
    internal sealed class VideoPlayerGetFrameCount : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("frameCount", "The resulting frame count from the Video Player.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                // frameCount is a ulong, so the cast narrows: 3000 frames yields 3000, while a
                // count above 2,147,483,647 would wrap to a negative or smaller int in an
                // unchecked context.
                result.Value = (int)obj.frameCount;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                result.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Value node with a float output carrying frameRate.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer FrameRate", "Gets the frame rate from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-frameRate")]
    internal sealed class VideoPlayerGetFrameRate : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("frameRate", "The resulting frame rate from the Video Player.")]
        private OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.frameRate;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // The int literal 0 converts implicitly to 0f for the float port.
                result.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Branch node on isLooping, using the same null-to-false convention.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer IsLooping", "Gets the is looping from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-isLooping")]
    internal sealed class VideoPlayerGetIsLooping : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.isLooping)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on isPlaying; the state is read once when the node executes, so a player that
    /// starts or stops afterwards does not change the branch already taken.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer IsPlaying", "Gets the is playing from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-isPlaying")]
    internal sealed class VideoPlayerGetIsPlaying : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.isPlaying)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on isPrepared, sampled once; a player that becomes prepared later is only seen
    /// if the node executes again.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer IsPrepared", "Gets the is prepared from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-isPrepared")]
    internal sealed class VideoPlayerGetIsPrepared : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.isPrepared)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Value node with a float output carrying playbackSpeed.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer PlaybackSpeed", "Gets the playback speed from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-playbackSpeed")]
    internal sealed class VideoPlayerGetPlaybackSpeed : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("playbackSpeed", "The resulting playback speed from the Video Player.")]
        private OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.playbackSpeed;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // The fallback 0f is written through the same port as real speeds, so downstream
                // nodes see an ordinary zero.
                result.Value = 0;
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Branch node on playOnAwake; true continues the true flow, false or a null player continues
    /// the false flow.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer PlayOnAwake", "Gets the play on awake from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-playOnAwake")]
    internal sealed class VideoPlayerGetPlayOnAwake : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.playOnAwake)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Value node returning the renderMode enum.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer RenderMode", "Gets the render mode from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-renderMode")]
    internal sealed class VideoPlayerGetRenderMode : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("renderMode", "The resulting render mode from the Video Player.")]
        private OutputPort<VideoRenderMode> result = new OutputPort<VideoRenderMode>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.renderMode;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // Enum zero value again stands in for the missing player on the output port.
                result.Value = default(VideoRenderMode);
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Branch node on sendFrameReadyEvents, following the same one-branch, null-to-false rule.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer SendFrameReadyEvents", "Gets the send frame ready events from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-sendFrameReadyEvents")]
    internal sealed class VideoPlayerGetSendFrameReadyEvents : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.sendFrameReadyEvents)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Branch node on skipOnDrop; note this reads the current setting, while the canSetSkipOnDrop
    /// node reads whether it may be changed.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer SkipOnDrop", "Gets the skip on drop from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-skipOnDrop")]
    internal sealed class VideoPlayerGetSkipOnDrop : BranchScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                if (obj.skipOnDrop)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");

                ExecuteOnFalse();
            }
        }
    }

    /// <summary>
    /// Value node returning the source enum.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer Source", "Gets the source from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-source")]
    internal sealed class VideoPlayerGetSource : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("source", "The resulting source from the Video Player.")]
        private OutputPort<VideoSource> result = new OutputPort<VideoSource>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.source;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // The enum's zero value is written on a null player, identical to a real reading
                // of that value.
                result.Value = default(VideoSource);
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Value node whose output is the Camera stored in targetCamera.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer TargetCamera", "Gets the target camera from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetCamera")]
    internal sealed class VideoPlayerGetTargetCamera : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("targetCamera", "The resulting target camera from the Video Player.")]
        private OutputPort<Camera> result = new OutputPort<Camera>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.targetCamera;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // default(Camera) is null, matching what a player with no target camera would also
                // yield.
                result.Value = default(Camera);
            }

            SetAsDone();
        }
    }

    /// <summary>
    /// Value node with a float output carrying targetCameraAlpha.
    /// </summary>
    [ScriptNode("Actions/Video/VideoPlayer/Get/Get VideoPlayer TargetCameraAlpha", "Gets the target camera alpha from a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetCameraAlpha")]
    internal sealed class VideoPlayerGetTargetCameraAlpha : ScriptAction
    {
        [ScriptPort("videoPlayer", "The Video Player.")]
        private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

        [ScriptPort("targetCameraAlpha", "The resulting target camera alpha from the Video Player.")]
        private OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var obj = videoPlayer.GetValue();
            if (obj != null)
            {
                result.Value = obj.targetCameraAlpha;
            }
            else
            {
                LogError("Instance 'videoPlayer' is null!");
                // 0f on a null player is the same value as a fully transparent alpha setting, so
                // the logged error is the only sign of failure.
                result.Value = 0;
            }

            // As in every value node here, completion is signalled only after result has been
            // written on both paths.
            SetAsDone();
        }
    }
    #endregion 
}
