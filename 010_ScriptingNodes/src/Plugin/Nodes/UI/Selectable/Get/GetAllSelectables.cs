/*
 * Action node with no input that copies Unity UI's static list of Selectables into a new array on
 * its output, then marks itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable AllSelectables", "Gets the all selectables from a Selectable.")]
	internal sealed class SelectableGetAllSelectables : ScriptAction
	{
		protected override void OnExecuted()
		{
			// ToArray takes a snapshot, so later changes to the static list do not alter the array
			// already output.
			result.Value = Selectable.allSelectables.ToArray();
			this.SetAsDone();
		}

		[ScriptPort("allSelectables", "The resulting all selectables from the Selectable.")] private OutputPort<Selectable[]> result = new OutputPort<Selectable[]>();
	}
}
