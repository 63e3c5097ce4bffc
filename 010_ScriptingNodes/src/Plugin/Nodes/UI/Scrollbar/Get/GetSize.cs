/*
 * Action node that copies a Scrollbar's size into a float output and marks itself done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Get/Get Scrollbar Size", "Gets the size from a Scrollbar.")]
	internal sealed class ScrollbarGetSize : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				result.Value = scrollbar.size;

			}
			else
			{
				// Falls back to 0f when the Scrollbar is null or destroyed, overwriting any size
				// written by an earlier run.
				result.Value = default(float);
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("size", "The resulting size from the Scrollbar.")] private OutputPort<float> result = new OutputPort<float>();
	}
}
