/*
 * Action node that copies a Selectable's SpriteState into its spriteState output and marks itself
 * done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable SpriteState", "Gets the sprite state from a Selectable.")]
	internal sealed class SelectableGetSpriteState : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.spriteState;

			}
			else
			{
				// The fallback default SpriteState holds null in every sprite field. Downstream
				// nodes get an empty state rather than the previous run's sprites.
				result.Value = default(SpriteState);
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("spriteState", "The resulting sprite state from the Selectable.")] private OutputPort<SpriteState> result = new OutputPort<SpriteState>();
	}
}
