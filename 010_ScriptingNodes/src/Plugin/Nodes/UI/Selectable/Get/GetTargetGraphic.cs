/*
 * Action node that outputs a Selectable's targetGraphic, or null when no Selectable is given, then
 * marks itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable TargetGraphic", "Gets the target graphic from a Selectable.")]
	internal sealed class SelectableGetTargetGraphic : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.targetGraphic;

			}
			else
			{
				// The output is null both for a missing or destroyed Selectable and for one with
				// no target graphic assigned.
				result.Value = (Graphic)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("targetGraphic", "The resulting target graphic from the Selectable.")] private OutputPort<Graphic> result = new OutputPort<Graphic>();
	}
}
