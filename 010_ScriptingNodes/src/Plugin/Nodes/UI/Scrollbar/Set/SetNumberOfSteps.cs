/*
 * Action node that writes the int from its numberOfSteps port to a connected Scrollbar's
 * numberOfSteps, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Set/Set Scrollbar NumberOfSteps", "Sets the number of steps on a Scrollbar.")]
	internal sealed class ScrollbarSetNumberOfSteps : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				// The int is forwarded here without any range check. Any limit on negative or
				// large counts comes only from the Scrollbar property itself.
				scrollbar.numberOfSteps = this.numberOfSteps.GetValue();
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("numberOfSteps", "The number of steps value to set for the Scrollbar.")] private InputPort<int> numberOfSteps = new InputPort<int>();
	}
}
