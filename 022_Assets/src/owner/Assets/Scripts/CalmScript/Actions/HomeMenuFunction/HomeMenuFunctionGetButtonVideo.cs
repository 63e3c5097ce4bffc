/*
 * Branch node that runs its true branch when the connected HomeMenuFunction's ButtonVideo is true,
 * and its false branch otherwise.
 */
using CalmScript;
using ApplicationUI;
using UnityEngine;

/// <summary>
/// Gets the button video from a Home Menu Function.
/// </summary>
[ScriptNodeAttribute("Actions/ApplicationUI/HomeMenuFunction/Get/Get HomeMenuFunction ButtonVideo", "Gets the button video from a Home Menu Function.")]
sealed class HomeMenuFunctionGetButtonVideo : BranchScriptAction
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
			if(homeMenuFunction.ButtonVideo == true)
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
			// A missing instance logs an error and takes the false path, so downstream a null
			// input looks the same as ButtonVideo being false.
			LogError("Instance 'homeMenuFunction' is null!");
			ExecuteOnFalse();
		}
	}

	#endregion Overrides
}
