/*
 * Action node that writes the float from its size port to a connected Scrollbar's size and marks
 * itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Set/Set Scrollbar Size", "Sets the size on a Scrollbar.")]
	internal sealed class ScrollbarSetSize : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				scrollbar.size = this.size.GetValue();
			}
			// Marks done on both paths, so a missing Scrollbar skips only the assignment, not the
			// node's completion.
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("size", "The size value to set for the Scrollbar.")] private InputPort<float> size = new InputPort<float>();
	}
}
