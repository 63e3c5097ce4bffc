/*
 * Script node that calls ButtonGroupChangeAnimation on the HomeMenuFunction from its input port
 * and then completes.
 */
using CalmScript;
using ApplicationUI;
using UnityEngine;

/// <summary>
/// Calls the Button Group Change Animation in Home Menu Function.
/// </summary>
[ScriptNodeAttribute("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Button Group Change Animation", "Calls the Button Group Change Animation in Home Menu Function.")]
sealed class HomeMenuFunctionCallButtonGroupChangeAnimation : ScriptAction
{
	#region Private Members

	[ScriptPortAttribute("homeMenuFunction", "The Home Menu Function.")]
	InputPort<HomeMenuFunction> homeMenuFunction = new InputPort<HomeMenuFunction>();				// The Home Menu Function.

	#endregion Private Members

	#region Overrides

	protected override void OnExecuted()
	{
		HomeMenuFunction homeMenuFunction = this.homeMenuFunction.GetValue();
		// With no instance connected the call is skipped without logging, yet SetAsDone still runs
		// so the script continues.
		if(homeMenuFunction != null)
		{
			homeMenuFunction.ButtonGroupChangeAnimation();
		}
		SetAsDone();
	}

	#endregion Overrides
}
