/*
 * Script action that asks the shared audio master to clear its audio players, passing the fade
 * time read from its port, and then completes.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Clear Audio Players", "Destroy all audio players, optionally fade out before destroying." )]
	sealed class AudioMasterCallClearAudioPlayers : ScriptAction 
	{
		[AllowOnlyPositive]
		[ScriptPort( "fade", "Time to fade out in seconds. (default no fade, 0.0)" )]
		private InputPort<float> fade = new InputPort<float>( 0.0f );

		protected override void OnExecuted() 
		{
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();
			float fadeTime = fade.GetValue();

			// Without an audio master nothing is cleared, but the node still completes.
			if ( audioMaster != null )
			{
				audioMaster.ClearAudioPlayers( fadeTime );
			}

			SetAsDone();
		}
	}
}
