/*
 * Action node that outputs a Selectable's image property, or null without a Selectable, then marks
 * itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Get/Get Selectable Image", "Gets the image from a Selectable.")]
	internal sealed class SelectableGetImage : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			if (selectable != null)
			{
				result.Value = selectable.image;

			}
			else
			{
				// The typed null keeps the output an Image reference. Downstream nodes get null
				// both for a missing Selectable and for one whose image is unset.
				result.Value = (Image)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("image", "The resulting image from the Selectable.")] private OutputPort<Image> result = new OutputPort<Image>();
	}
}
