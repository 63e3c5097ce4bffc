/*
 * Turns the first-play status on or off to match the bool read from the input port, then marks the
 * action done.
 */
using CalmScript;

namespace AppSystem.ScriptingNodes.Actions
{
	internal sealed partial class FirstPlayPersistenceSetAction : ScriptAction
	{
		public FirstPlayPersistenceSetAction()
		{
			firstPlayStatusPort = new InputPort<bool>();
		}

		protected override void OnExecuted()
		{
			var isFirstPlay = firstPlayStatusPort.GetValue();
			if (isFirstPlay)
			{
				FirstPlayPersistence.SetFirstPlayStatusOn();
			}
			else
			{
				FirstPlayPersistence.SetFirstPlayStatusOff();
			}
			SetAsDone();
		}
	}
}
