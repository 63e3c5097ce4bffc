/*
 * Script action that looks up the screen ID from its input port in the global screen manager's
 * register and activates that screen, finishing the node either way.
 */
using CalmScript;

namespace Screens.ScriptingNodes
{
	/// <summary>
	/// Script action used for activating screen.
	/// </summary>
	[ScriptNode("Actions/Screens/Screens Activate Screen", "Activates screen with ID.")]
	internal class ActivateScreenAction : ScriptAction
	{
		[ScriptPort("screenID", "The screen ID to activate.")]
		private InputPort<string> screenID = new InputPort<string>();

		protected override void OnExecuted()
		{
			var manager = ScreenManager.Global;
			var screen = manager.Register.GetScreenWithID(screenID);

			// An unknown ID only logs a warning, so the script goes on instead of stopping.
			if (screen == null)
			{
				LogWarning($"No screen with ID: {screenID}");
				SetAsDone();
				return;
			}

			manager.SetActiveScreen(screenID);
			SetAsDone();
		}
	}
}
