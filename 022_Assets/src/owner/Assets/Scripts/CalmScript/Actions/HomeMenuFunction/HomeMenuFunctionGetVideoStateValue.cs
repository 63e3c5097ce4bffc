/*
 * Script node that copies the connected HomeMenuFunction's VideoStateValue to its output port and
 * then completes; unlike the branch getters it runs SetAsDone on both paths.
 */
using CalmScript;
using ApplicationUI;
using UnityEngine;

/// <summary>
/// Gets the video state value from a Home Menu Function.
/// </summary>
[ScriptNodeAttribute("Actions/ApplicationUI/HomeMenuFunction/Get/Get HomeMenuFunction VideoStateValue", "Gets the video state value from a Home Menu Function.")]
sealed class HomeMenuFunctionGetVideoStateValue : ScriptAction
{
	#region Private Members

	[ScriptPortAttribute("homeMenuFunction", "The Home Menu Function.")]
	InputPort<HomeMenuFunction> homeMenuFunction = new InputPort<HomeMenuFunction>();				// The Home Menu Function.

	/// <summary>
	/// Written on every execution, whether or not an instance is connected.
	/// </summary>
	[ScriptPortAttribute("videoStateValue", "The resulting video state value from the Home Menu Function.")]
	OutputPort<HomeMenuFunction.VideoPlaybackState> result = new OutputPort<HomeMenuFunction.VideoPlaybackState>(); // The result.

	#endregion Private Members

	#region Overrides

	protected override void OnExecuted()
	{
		HomeMenuFunction homeMenuFunction = this.homeMenuFunction.GetValue();
		if(homeMenuFunction != null)
		{
			result.Value = homeMenuFunction.VideoStateValue;
		}
		else
		{
			// A null instance logs an error and outputs Stop as a fallback, so downstream nodes
			// read Stop as if playback were stopped.
			LogError("Instance 'homeMenuFunction' is null!");
			result.Value = HomeMenuFunction.VideoPlaybackState.Stop;
		}
		SetAsDone();
	}

	#endregion Overrides
}
