using System;
using UnityEngine;
using MVVM.Actions;
using MVVM.Data;
using MVVM.ViewModel;

namespace Video.MVVM
{
    /// <summary>
    /// Implements a view model that controls video playback.
    /// </summary>
    public sealed class VideoPlaybackViewModel : ViewModel
    {
        /// <summary>
        /// ID of the video player being controlled.
        /// </summary>
        private string playerID;
        
        /// <summary>
        /// Video player being controlled.
        /// </summary>
        private UnityEngine.Video.VideoPlayer videoPlayer;

        /// <summary>
        /// Boolean flag indicating if there already was a video player.
        /// </summary>
        private bool hadVideoPlayer;

        /// <summary>
        /// Boolean flag used to ignore setting the playback time during updates of the view model.
        /// </summary>
        private bool ignoreTime;

        /// <summary>
        /// Boolean indicating if a video is currently being played.
        /// </summary>
        [Data("Is Playing", "Boolean indicating if a video is currently being played.")]
        public bool IsPlaying { get; internal set; }

        /// <summary>
        /// Boolean indicating if a video has finished preparing.
        /// </summary>
        [Data("Is Prepared", "Boolean indicating if a video has finished preparing.")]
        public bool IsPrepared { get; internal set; }

        /// <summary>
        /// Boolean indicating if the playback speed can be changed.
        /// </summary>
        [Data("Can Set Playback Speed", "Boolean indicating if the playback speed can be changed.")]
        public bool CanSetPlaybackSpeed { get; internal set; }

        /// <summary>
        /// Boolean indicating if the playback time can be changed.
        /// </summary>
        [Data("Can Set Time", "Boolean indicating if the playback time can be changed.")]
        public bool CanSetTime { get; internal set; }

        /// <summary>
        /// Boolean indicating if the playback can be stepped frame by frame.
        /// </summary>
        [Data("Can Step", "Boolean indicating if the playback can be stepped frame by frame.")]
        public bool CanStep { get; internal set; }

        /// <summary>
        /// The current playback time in seconds.
        /// </summary>
        [Data("Time", "The current playback time in seconds.")]
        public float Time { get; internal set; }

        /// <summary>
        /// The length of the the currently playing video.
        /// </summary>
        [Data("Length", "The length of the the currently playing video.")]
        public float Length { get; internal set; }

        /// <summary>
        /// The current playback frame index.
        /// </summary>
        [Data("Frame Index", "The current playback frame index.")]
        public int FrameIndex { get; internal set; }

        /// <summary>
        /// The count of frames in the currently playing video.
        /// </summary>
        [Data("Frame Count", "The count of frames in the currently playing video.")]
        public int FrameCount { get; internal set; }

        /// <summary>
        /// Tries to find a video player with the ID.
        /// </summary>
        /// <param name="playerID">Target ID.</param>
        /// <returns>The video player with the ID. <c>null</c> if no such video player was found.</returns>
        private static UnityEngine.Video.VideoPlayer FindVideoPlayer(string playerID)
        {
            if (string.IsNullOrEmpty(playerID))
            {
                return null;
            }

            // Find existing video players in the scene and return the player with the target ID.
            UnityEngine.Video.VideoPlayer[] videoPlayers = UnityEngine.Object.FindObjectsOfType<UnityEngine.Video.VideoPlayer>();
            for (int index = 0; index < videoPlayers.Length; index++)
            {
                // ReSharper disable once SpecifyStringComparison
                if (string.Equals(videoPlayers[index].name, playerID))
                {
                    return videoPlayers[index];
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the ID of the target video player.
        /// </summary>
        /// <param name="playerID">Target ID.</param>
        public void SetVideoPlayerID(string playerID)
        {
            this.playerID = playerID;

            // Find the video player with the ID.
            videoPlayer = FindVideoPlayer(playerID);
            if (videoPlayer == null)
            {
                Debug.LogErrorFormat("Unable to find a video player with the ID: {0}", playerID);
            }

            // Update the player state.
            UpdatePlayerState();
        }

        /// <summary>
        /// Updates the player state.
        /// </summary>
        [Action("Update Player State", "Updates the player state.")]
        public void UpdatePlayerState()
        {
            // Use the video player state.
            if (videoPlayer != null)
            {
                hadVideoPlayer = true;
                float length = videoPlayer.frameCount / videoPlayer.frameRate;

                // Update the view model data.
                DataContext.SetValue("IsPlaying", videoPlayer.isPlaying);
                DataContext.SetValue("IsPrepared", videoPlayer.isPrepared);
                DataContext.SetValue("CanSetPlaybackSpeed", videoPlayer.canSetPlaybackSpeed);
                DataContext.SetValue("CanSetTime", videoPlayer.canSetTime);
                DataContext.SetValue("CanStep", videoPlayer.canStep);
                ignoreTime = true;
                DataContext.SetValue("Time", (float)videoPlayer.time);
                ignoreTime = false;
                DataContext.SetValue("Length", length);
                DataContext.SetValue("FrameIndex", (int)videoPlayer.frame);
                DataContext.SetValue("FrameCount", (int)videoPlayer.frameCount);
            }
            // No video player to use so update the view model state using defaults.
            else if (hadVideoPlayer)
            {
                hadVideoPlayer = false;

                // Update the view model data.
                DataContext.SetValue("IsPlaying", false);
                DataContext.SetValue("IsPrepared", false);
                DataContext.SetValue("CanSetPlaybackSpeed", false);
                DataContext.SetValue("CanSetTime", false);
                DataContext.SetValue("CanStep", false);
                ignoreTime = true;
                DataContext.SetValue("Time", 0f);
                ignoreTime = false;
                DataContext.SetValue("Length", 0f);
                DataContext.SetValue("FrameIndex", 0);
                DataContext.SetValue("FrameCount", 0);
            }
        }

        /// <summary>
        /// Sets the current playback time.
        /// </summary>
        /// <param name="time">New time.</param>
        [Action("Set Time", "Sets the current playback time.")]
        public void SetTime(float time)
        {
            // Set the value but ignore if this is being done by the system.
            if (ignoreTime)
            {
                return;
            }

            if (videoPlayer != null)
            {
                videoPlayer.time = time;
            }
            else
            {
                Debug.LogError("Cannot set the current playback time without a video player.");
            }
        }

        /// <summary>
        /// Sets the looping state for the video player.
        /// </summary>
        /// <param name="state">New state.</param>
        [Action("Set Looping", "Sets the looping state for the video player.")]
        public void SetLooping(bool state)
        {
            if (videoPlayer != null)
            {
                videoPlayer.isLooping = state;
            }
            else
            {
                Debug.LogError("Cannot set the looping state without a video player.");
            }
        }

        /// <summary>
        /// Prepares the video.
        /// </summary>
        [Action("Prepare", "Prepares the video.")]
        public void Prepare()
        {
            if (videoPlayer != null)
            {
                videoPlayer.Prepare();
            }
            else
            {
                Debug.LogError("Cannot prepare without a video player.");
            }
        }

        /// <summary>
        /// Starts playing the video.
        /// </summary>
        [Action("Play", "Starts playing the video.")]
        public void Play()
        {
            if (videoPlayer != null)
            {
                videoPlayer.Play();
            }
            else
            {
                Debug.LogError("Cannot play without a video player.");
            }
        }

        /// <summary>
        /// Pauses playing the video.
        /// </summary>
        [Action("Pause", "Pauses playing the video.")]
        public void Pause()
        {
            if (videoPlayer != null)
            {
                videoPlayer.Pause();
            }
            else
            {
                Debug.LogError("Cannot pause without a video player.");
            }
        }

        /// <summary>
        /// Toggles the playing state of the video.
        /// </summary>
        [Action("Toggle Play", "Toggles the playing state of the video.")]
        public void TogglePlay()
        {
            // Use the video player state.
            if (videoPlayer != null)
            {
                if (videoPlayer.isPlaying)
                {
                    videoPlayer.Pause();
                }
                else
                {
                    videoPlayer.Play();
                }
            }
            else
            {
                Debug.LogError("Cannot toggle play without a video player.");
            }
        }

        /// <summary>
        /// Stops playing the video.
        /// </summary>
        [Action("Stop", "Stops playing the video.")]
        public void Stop()
        {
            if (videoPlayer != null)
            {
                videoPlayer.Stop();
            }
            else
            {
                Debug.LogError("Cannot stop without a video player.");
            }
        }

        /// <summary>
        /// Steps forward one frame in the video.
        /// </summary>
        [Action("Step Forward", "Steps forward one frame in the video.")]
        public void StepForward()
        {
            if (videoPlayer != null)
            {
                videoPlayer.StepForward();
            }
            else
            {
                Debug.LogError("Cannot play without a video player.");
            }
        }
    }
}
