/*
 * Action node that reads a Scrollbar's current value into a float output port and marks itself
 * done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Get/Get Scrollbar Value", "Gets the value from a Scrollbar.")]
	internal sealed class ScrollbarGetValue : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				result.Value = scrollbar.value;

			}
			else
			{
				// No Scrollbar gives 0f. That is also a valid scroll position, so this output
				// alone does not reveal a missing input.
				result.Value = default(float);
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("value", "The resulting value from the Scrollbar.")] private OutputPort<float> result = new OutputPort<float>();
	}
}
