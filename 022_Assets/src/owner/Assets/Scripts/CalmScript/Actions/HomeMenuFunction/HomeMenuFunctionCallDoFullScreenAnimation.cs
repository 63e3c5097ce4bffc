/*
 * Script node that calls PlayFullScreenAnimation on the HomeMenuFunction from its input port, then
 * completes.
 */
using CalmScript;
using ApplicationUI;
using UnityEngine;

/// <summary>
/// Calls the Do Full Screen Animation in Home Menu Function.
/// </summary>
[ScriptNodeAttribute("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Do Full Screen Animation", "Calls the Do Full Screen Animation in Home Menu Function.")]
sealed class HomeMenuFunctionCallDoFullScreenAnimation : ScriptAction
{
	#region Private Members

	[ScriptPortAttribute("homeMenuFunction", "The Home Menu Function.")]
	InputPort<HomeMenuFunction> homeMenuFunction = new InputPort<HomeMenuFunction>();				// The Home Menu Function.

	#endregion Private Members

	#region Overrides

	protected override void OnExecuted()
	{
		HomeMenuFunction homeMenuFunction = this.homeMenuFunction.GetValue();
		// Null input skips the call without an error log, unlike the getter nodes, and SetAsDone
		// still lets the script go on.
		if(homeMenuFunction != null)
		{
			homeMenuFunction.PlayFullScreenAnimation();
		}
		SetAsDone();
	}

	#endregion Overrides
}
