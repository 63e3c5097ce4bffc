/*
 * Action node that assigns the enum from its direction port to a connected Scrollbar's direction
 * property and marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Set/Set Scrollbar Direction", "Sets the direction on a Scrollbar.")]
	internal sealed class ScrollbarSetDirection : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				// The direction port is read only when a Scrollbar is present. Layout flipping is
				// offered by the Scrollbar Set Direction call node instead.
				scrollbar.direction = this.direction.GetValue();
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("direction", "The direction value to set for the Scrollbar.")] private InputPort<Scrollbar.Direction> direction = new InputPort<Scrollbar.Direction>();
	}
}
