/*
 * Action node that outputs a Selectable's animator property, or null without a Selectable, then
 * marks itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable Animator", "Gets the animator from a Selectable.")]
	internal sealed class SelectableGetAnimator : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.animator;

			}
			else
			{
				// A null output can mean either a missing Selectable or a Selectable whose
				// animator property is itself null.
				result.Value = (Animator)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("animator", "The resulting animator from the Selectable.")] private OutputPort<Animator> result = new OutputPort<Animator>();
	}
}
