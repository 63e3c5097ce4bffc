/*
 * Action node that reads a Selectable's transition mode into its output port and marks itself
 * done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable Transition", "Gets the transition from a Selectable.")]
	internal sealed class SelectableGetTransition : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.transition;

			}
			else
			{
				// A missing Selectable yields the Transition enum's zero value. Downstream nodes
				// receive it exactly as if a Selectable had that mode set.
				result.Value = default(Selectable.Transition);
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("transition", "The resulting transition from the Selectable.")] private OutputPort<Selectable.Transition> result = new OutputPort<Selectable.Transition>();
	}
}
