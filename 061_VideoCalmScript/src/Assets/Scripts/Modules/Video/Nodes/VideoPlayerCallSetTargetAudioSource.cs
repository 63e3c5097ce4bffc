/*
 * Routes one VideoPlayer audio track to the AudioSource taken from the source port, then
 * completes. The source value, null or not, is forwarded exactly as read. A null player skips the
 * call silently. The get-target-audio-source node reads this routing back.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Set Target Audio Source", "Sets the AudioSource that will receive audio samples for the specified track if this audio target is selected with Video.", UnityDocsFunction = "Video.VideoPlayer.SetTargetAudioSource")]
	internal sealed class VideoPlayerCallSetTargetAudioSource : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Index of the audio track to associate with the specified AudioSource.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("source", "AudioSource to associate with the audio track.")]
		private InputPort<AudioSource> source = new InputPort<AudioSource>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			// Narrowed to ushort like the other track-index nodes, so an input of 65536 targets
			// track 0.
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			AudioSource cachedSource = source.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.SetTargetAudioSource(cachedTrackIndex, cachedSource);
			}

			SetAsDone();
		}
	}
}
