/*
 * Polls the global screen manager's activation tracker on each update and fires the linked
 * executor after a screen is activated. OnInit must run first: it stores the tracker and its
 * current Sequence, so only later activations count, and the outputs carry the screen, its ID and
 * its parameter.
 */
using CalmScript;

namespace Screens.ScriptingNodes
{
	/// <summary>
	/// Script event used for catching event when screen has been activated.
	/// </summary>
	[ScriptNode("Events/Screens/Screens Screen Activated",
		"Executed when screen with name has been activated.")]
	internal class ScreenActivatedEvent : ScriptEvent
	{
		private int activateSequenceCounter;
		private ScreenActivationTracker screenActivation;
		private bool shouldTriggerEvent;

		[ScriptPort("Screen Instance", "Instance of the activated screen.")]
		private OutputPort<IScreen> screenInstancePort = new OutputPort<IScreen>();

		[ScriptPort("Screen ID", "Unique ID of the activated screen.")]
		private OutputPort<string> screenIDPort = new OutputPort<string>();

		[ScriptPort("Parameter", "Optional parameter passed when activated screen.")]
		private OutputPort<object> screenParameterPort = new OutputPort<object>();

		protected override void OnInit(bool stage)
		{
			base.OnInit(stage);
			var manager = ScreenManager.Global;

			screenActivation = manager.ScreenActivation;
			activateSequenceCounter = screenActivation.Sequence;
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			// Changes are ignored while an event is pending, so its outputs are not overwritten;
			// for example, Sequence going from 4 to 6 between updates yields one event.
			if (!shouldTriggerEvent && screenActivation.Sequence != activateSequenceCounter)
			{
				IScreen screen = screenActivation.ActiveScreen;

				if (screen != null)
				{
					screenInstancePort.Value = screen;
					screenIDPort.Value = screen.ScreenID;
					screenParameterPort.Value = screenActivation.ActiveScreenParameter;
					shouldTriggerEvent = true;
				}

				// Catches up even when no screen is active, so that change is dropped, not
				// retried.
				activateSequenceCounter = screenActivation.Sequence;
			}

			if (shouldTriggerEvent && !IsBusy)
			{
				OnEventOccured(LinkedExecutor);
				shouldTriggerEvent = false;
			}
		}
	}
}
