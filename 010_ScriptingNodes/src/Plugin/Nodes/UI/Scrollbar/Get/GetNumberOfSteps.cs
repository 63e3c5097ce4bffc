/*
 * Action node that reads a Scrollbar's numberOfSteps into an int output port and marks itself
 * done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Get/Get Scrollbar NumberOfSteps", "Gets the number of steps from a Scrollbar.")]
	internal sealed class ScrollbarGetNumberOfSteps : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				result.Value = scrollbar.numberOfSteps;

			}
			else
			{
				// A missing Scrollbar yields 0. A downstream 0 can therefore come either from a
				// real Scrollbar or from the missing input.
				result.Value = default(int);
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("numberOfSteps", "The resulting number of steps from the Scrollbar.")] private OutputPort<int> result = new OutputPort<int>();
	}
}
