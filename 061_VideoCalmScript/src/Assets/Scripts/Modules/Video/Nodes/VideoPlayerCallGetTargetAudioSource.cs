/*
 * Fetches the AudioSource that a VideoPlayer routes a given audio track to, exposes it on the
 * result port and completes. This is the read side of the set-target-audio-source node. A null
 * player logs an error and outputs null, so consumers must check for null before using the source.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Get Target Audio Source", "Gets the AudioSource that will receive audio samples for the specified track if Video.", UnityDocsFunction = "Video.VideoPlayer.GetTargetAudioSource")]
	internal sealed class VideoPlayerCallGetTargetAudioSource : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Index of the audio track for which the AudioSource is wanted.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("result", "The source associated with the audio track.")]
		private OutputPort<AudioSource> result = new OutputPort<AudioSource>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			// Narrowed to ushort like the other track-index nodes, so an input of 65536 queries
			// track 0.
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			if (cachedVideoPlayer != null)
			{
				result.Value = cachedVideoPlayer.GetTargetAudioSource(cachedTrackIndex);
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
				result.Value = null;
			}

			SetAsDone();
		}
	}
}
