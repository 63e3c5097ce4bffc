/*
 * Script action that checks a screen ID against the global register and then activates that
 * screen, passing an object parameter from a second input port to the manager.
 */
using CalmScript;

namespace Screens.ScriptingNodes
{
	/// <summary>
	/// Script action used for activating screen.
	/// </summary>
	[ScriptNode("Actions/Screens/Screens Activate Screen Parameter",
		"Activates screen with ID and parameter.")]
	internal class ActivateScreenParameterAction : ScriptAction
	{
		[ScriptPort("screenID", "The screen ID to activate.")]
		private InputPort<string> screenID = new InputPort<string>();

		[ScriptPort("parameter", "Parameter used when activating screen.")]
		private InputPort<object> parameter = new InputPort<object>();

		protected override void OnExecuted()
		{
			var manager = ScreenManager.Global;
			var screen = manager.Register.GetScreenWithID(screenID);

			// An unknown ID logs a warning and finishes the node without activating anything.
			if (screen == null)
			{
				LogWarning($"No screen with ID: {screenID}");
				SetAsDone();
				return;
			}

			// The parameter is read only here, after the ID check, so it is never fetched for
			// unknown screens.
			manager.SetActiveScreen(screenID, parameter.GetValue());
			SetAsDone();
		}
	}
}
