/*
 * Script action that sets a named float parameter on an audio master channel, after checking that
 * a channel name was given, and then completes.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Set Channel Parameter Value", "Change value of float parameter in channel." )]
	sealed class AudioMasterCallSetChannelParameterValue : ScriptAction 
	{
		[ScriptPort( "channel", "Channel to change." )]
		private InputPort<string> channel = new InputPort<string>( string.Empty );
		[ScriptPort( "parameter", "Parameter to change (usually Volume)." )]
		private InputPort<string> parameter = new InputPort<string>( string.Empty );
		[ScriptPort( "value", "Change to this value." )]
		private InputPort<float> value = new InputPort<float>( 0.0f );

		protected override void OnExecuted()
		{
			// get the audio master
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();

			if ( audioMaster != null )
			{
				// The explicit cast reads the channel port as a string. A null or empty name is
				// logged as an error and nothing is set, while the parameter name and value are
				// not checked at all.
				if ( !string.IsNullOrEmpty( (string)this.channel ) )
				{
					audioMaster.SetChannelParameterValue( this.channel, this.parameter, this.value );
				}
				else
				{
					LogError( "Channel parameter is null or empty." );
				}
			}

			SetAsDone();
		}
	}
}
