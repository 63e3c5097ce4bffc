/*
 * Script node that calls PlayVideoButtonAnimation on the connected HomeMenuFunction and then marks
 * itself done.
 */
using CalmScript;
using ApplicationUI;
using UnityEngine;

/// <summary>
/// Calls the Do Video Button Animation in Home Menu Function.
/// </summary>
[ScriptNodeAttribute("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Do Video Button Animation", "Calls the Do Video Button Animation in Home Menu Function.")]
sealed class HomeMenuFunctionCallDoVideoButtonAnimation : ScriptAction
{
	#region Private Members

	[ScriptPortAttribute("homeMenuFunction", "The Home Menu Function.")]
	InputPort<HomeMenuFunction> homeMenuFunction = new InputPort<HomeMenuFunction>();				// The Home Menu Function.

	#endregion Private Members

	#region Overrides

	protected override void OnExecuted()
	{
		HomeMenuFunction homeMenuFunction = this.homeMenuFunction.GetValue();
		// When nothing is connected the call is skipped without an error log, and completion is
		// signalled regardless.
		if(homeMenuFunction != null)
		{
			homeMenuFunction.PlayVideoButtonAnimation();
		}
		SetAsDone();
	}

	#endregion Overrides
}
