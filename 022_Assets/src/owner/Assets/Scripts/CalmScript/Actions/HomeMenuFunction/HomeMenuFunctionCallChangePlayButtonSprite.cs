/*
 * Script node that hands the boolean from its sprite port to ChangePlayButtonSprite on the
 * connected HomeMenuFunction, then completes.
 */
using CalmScript;
using ApplicationUI;
using UnityEngine;

/// <summary>
/// Calls the Change Play Button Sprite in Home Menu Function.
/// </summary>
[ScriptNodeAttribute("Actions/ApplicationUI/HomeMenuFunction/HomeMenuFunction Change Play Button Sprite", "Calls the Change Play Button Sprite in Home Menu Function.")]
sealed class HomeMenuFunctionCallChangePlayButtonSprite : ScriptAction
{
	#region Private Members

	[ScriptPortAttribute("homeMenuFunction", "The Home Menu Function.")]
	InputPort<HomeMenuFunction> homeMenuFunction = new InputPort<HomeMenuFunction>();				// The Home Menu Function.

	/// <summary>
	/// Carries a bool, not a sprite, and the value goes straight through as the method argument.
	/// </summary>
	[ScriptPortAttribute("sprite", "The sprite.")]
	InputPort<bool> sprite = new InputPort<bool>();													// The Sprite.

	#endregion Private Members

	#region Overrides

	protected override void OnExecuted()
	{
		HomeMenuFunction homeMenuFunction = this.homeMenuFunction.GetValue();
		bool sprite = this.sprite.GetValue();
		// A null instance skips the call without an error log, and the node completes either way.
		if(homeMenuFunction != null)
		{
			homeMenuFunction.ChangePlayButtonSprite(sprite);
		}
		SetAsDone();
	}

	#endregion Overrides
}
