/*
 * Action node that assigns the float from its value port to a connected Scrollbar's value, then
 * marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Set/Set Scrollbar Value", "Sets the value on a Scrollbar.")]
	internal sealed class ScrollbarSetValue : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			// When the Scrollbar is null or destroyed, the value port is never read and nothing
			// changes.
			if (scrollbar != null)
			{
				scrollbar.value = this.value.GetValue();
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("value", "The value value to set for the Scrollbar.")] private InputPort<float> value = new InputPort<float>();
	}
}
