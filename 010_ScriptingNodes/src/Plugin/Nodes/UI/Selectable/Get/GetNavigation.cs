/*
 * Action node that copies a Selectable's Navigation struct into its navigation output and marks
 * itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable Navigation", "Gets the navigation from a Selectable.")]
	internal sealed class SelectableGetNavigation : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.navigation;

			}
			else
			{
				// Without a Selectable, the output is a zeroed Navigation, not
				// Navigation.defaultNavigation. Its mode is the enum's zero value and every
				// explicit neighbour reference is null.
				result.Value = default(Navigation);
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("navigation", "The resulting navigation from the Selectable.")] private OutputPort<Navigation> result = new OutputPort<Navigation>();
	}
}
