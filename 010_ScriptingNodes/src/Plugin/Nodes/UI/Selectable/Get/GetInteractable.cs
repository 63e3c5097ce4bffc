/*
 * Action node that reads whether a Selectable is interactable into a bool output and marks itself
 * done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable Interactable", "Gets the interactable from a Selectable.")]
	internal sealed class SelectableGetInteractable : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.interactable;

			}
			else
			{
				// A missing Selectable reports false, the same as a non-interactable one, so this
				// output cannot tell the two apart.
				result.Value = default(bool);
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("interactable", "The resulting interactable from the Selectable.")] private OutputPort<bool> result = new OutputPort<bool>();
	}
}
