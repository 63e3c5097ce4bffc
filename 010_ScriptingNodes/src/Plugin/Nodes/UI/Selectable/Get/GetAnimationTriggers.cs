/*
 * Action node that outputs a Selectable's animationTriggers object, or null when no Selectable is
 * given, then marks itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable AnimationTriggers", "Gets the animation triggers from a Selectable.")]
	internal sealed class SelectableGetAnimationTriggers : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.animationTriggers;

			}
			else
			{
				// AnimationTriggers is a class, so the fallback is null rather than a set of
				// default trigger names. Downstream nodes have to expect null here.
				result.Value = (AnimationTriggers)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("animationTriggers", "The resulting animation triggers from the Selectable.")] private OutputPort<AnimationTriggers> result = new OutputPort<AnimationTriggers>();
	}
}
