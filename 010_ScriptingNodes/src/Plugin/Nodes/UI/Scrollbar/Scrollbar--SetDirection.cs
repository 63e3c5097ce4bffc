/*
 * Action node that calls Scrollbar.SetDirection with the values of its direction and
 * includeRectLayouts ports, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Scrollbar Set Direction", "Calls the Set Direction in Scrollbar.")]
	internal sealed class ScrollbarCallSetDirection : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			Scrollbar.Direction direction = this.direction.GetValue();
			// GetValue is called on all three ports before the null check, unlike the Set
			// Scrollbar Direction node. Upstream values are fetched even when no Scrollbar is
			// connected.
			bool includeRectLayouts = this.includeRectLayouts.GetValue();
			if (scrollbar != null)
			{
				// Unlike assigning the direction property, this call passes includeRectLayouts,
				// which tells Unity UI whether to flip the RectTransform layout along with the
				// direction.
				scrollbar.SetDirection(direction, includeRectLayouts);
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("direction", "The direction parameter.")] private InputPort<Scrollbar.Direction> direction = new InputPort<Scrollbar.Direction>();
		[ScriptPort("includeRectLayouts", "The include rect layouts parameter.")] private InputPort<bool> includeRectLayouts = new InputPort<bool>();
	}
}
