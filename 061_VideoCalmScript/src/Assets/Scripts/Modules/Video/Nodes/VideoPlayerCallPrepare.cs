/*
 * Starts VideoPlayer preparation and then either completes at once or stays running until the
 * player reports that it is prepared. OnExecuted completes the node when waiting is off, when
 * there is no player, or when preparation is already done. Otherwise Update polls isPrepared on
 * each tick and completes once it turns true. The player is kept in a field so that Update polls
 * the instance OnExecuted received.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Prepare", "Initiates playback engine prepration.", UnityDocsFunction = "Video.VideoPlayer.Prepare")]
	internal sealed class VideoPlayerCallPrepare : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[ScriptPort("waitForComplete", "If this node should block until preparation has completed.")]
		private InputPort<bool> waitForComplete = new InputPort<bool>(true);

		/// <summary>
		/// Cached to avoid GC on update.
		/// </summary>
		private VideoPlayer cachedPlayer = null;

		protected override void OnExecuted()
		{
			bool cachedWaitForComplete = waitForComplete.GetValue();
			cachedPlayer = videoPlayer.GetValue();
			if (cachedPlayer != null)
			{
				cachedPlayer.Prepare();
				// Checked straight after Prepare, so a player that is already prepared finishes in
				// this call instead of waiting a tick.
				if (!cachedWaitForComplete || cachedPlayer.isPrepared)
				{
					SetAsDone();
				}
			}
			else
			{
				SetAsDone();
			}
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			if (cachedPlayer == null || cachedPlayer.isPrepared)
			{
				SetAsDone();
			}
		}
	}
}
