/*
 * Action node that outputs the Selectable reached by navigating down from a given Selectable, or
 * null when none is given, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Selectable Find Selectable On Down", "Calls the Find Selectable On Down in Selectable.")]
	internal sealed class SelectableCallFindSelectableOnDown : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				// The result follows the Selectable's navigation settings, so it can be null even
				// for a valid Selectable. A virtual override on the runtime type still applies
				// despite the cast.
				Selectable returnValue = (selectable as Selectable).FindSelectableOnDown();
				result.Value = returnValue;
			}
			else
			{
				result.Value = (Selectable)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("result", "The return value.")] private OutputPort<Selectable> result = new OutputPort<Selectable>();
	}
}
