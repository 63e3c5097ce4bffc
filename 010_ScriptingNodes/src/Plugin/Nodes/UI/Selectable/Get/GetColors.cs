/*
 * Action node that reads a Selectable's ColorBlock into its colors output and marks itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable Colors", "Gets the colors from a Selectable.")]
	internal sealed class SelectableGetColors : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.colors;

			}
			else
			{
				// The fallback is an all-zero ColorBlock, not ColorBlock.defaultColorBlock. Every
				// tint is transparent black (0,0,0,0), and the colour multiplier and fade duration
				// are both 0.
				result.Value = default(ColorBlock);
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("colors", "The resulting colors from the Selectable.")] private OutputPort<ColorBlock> result = new OutputPort<ColorBlock>();
	}
}
