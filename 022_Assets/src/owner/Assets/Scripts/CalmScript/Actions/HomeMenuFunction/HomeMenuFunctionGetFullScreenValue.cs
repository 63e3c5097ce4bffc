/*
 * Branch node that picks the true or false branch from the connected HomeMenuFunction's
 * FullScreenValue.
 */
using CalmScript;
using ApplicationUI;
using UnityEngine;

/// <summary>
/// Gets the full screen value from a Home Menu Function.
/// </summary>
[ScriptNodeAttribute("Actions/ApplicationUI/HomeMenuFunction/Get/Get HomeMenuFunction FullScreenValue", "Gets the full screen value from a Home Menu Function.")]
sealed class HomeMenuFunctionGetFullScreenValue : BranchScriptAction
{
	#region Private Members

	[ScriptPortAttribute("homeMenuFunction", "The Home Menu Function.")]
	InputPort<HomeMenuFunction> homeMenuFunction = new InputPort<HomeMenuFunction>();				// The Home Menu Function.

	#endregion Private Members
	
	#region Overrides

	protected override void OnExecuted()
	{
		HomeMenuFunction homeMenuFunction = this.homeMenuFunction.GetValue();
		if(homeMenuFunction != null)
		{
			if (homeMenuFunction.FullScreenValue == true)
			{
				ExecuteOnTrue();
			}
			else
			{
				ExecuteOnFalse();
			}
		}
		else
		{
			// A null instance logs an error and falls to the false branch, so downstream nodes
			// cannot tell it apart from FullScreenValue being false.
			LogError("Instance 'homeMenuFunction' is null!");
			ExecuteOnFalse();
		}
	}

	#endregion Overrides
}
