/*
 * Action node that reads a Scrollbar's direction into its direction output port and marks itself
 * done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Get/Get Scrollbar Direction", "Gets the direction from a Scrollbar.")]
	internal sealed class ScrollbarGetDirection : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				result.Value = scrollbar.direction;

			}
			else
			{
				// A null or destroyed Scrollbar resets the output to the enum's zero value. The
				// output is written on both paths, so it never keeps an earlier run's result.
				result.Value = default(Scrollbar.Direction);
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("direction", "The resulting direction from the Scrollbar.")] private OutputPort<Scrollbar.Direction> result = new OutputPort<Scrollbar.Direction>();
	}
}
