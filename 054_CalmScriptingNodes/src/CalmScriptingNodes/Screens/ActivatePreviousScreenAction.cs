/*
 * Script action that returns to the previous screen when the global manager's stack has a
 * non-empty ID on top, and otherwise logs an error.
 */
using CalmScript;

namespace Screens.ScriptingNodes
{
	/// <summary>
	/// Script action used for activating previous screen.
	/// </summary>
	[ScriptNode("Actions/Screens/Screens Activate Previous Screen", "Activates previous screen.")]
	internal class ActivatePreviousScreenAction : ScriptAction
	{
		protected override void OnExecuted()
		{
			var manager = ScreenManager.Global;
			var previousScreenID = manager.Stack.Peek();

			if (!string.IsNullOrEmpty(previousScreenID))
			{
				manager.SetPreviousScreen();
			}
			else
			{
				LogError("No previous screen.");
			}

			// Done is set outside the branch, so a missing previous screen still lets the script
			// continue.
			SetAsDone();
		}
	}
}
