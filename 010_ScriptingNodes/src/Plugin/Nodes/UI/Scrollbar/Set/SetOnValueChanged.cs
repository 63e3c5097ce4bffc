/*
 * Action node that replaces a connected Scrollbar's onValueChanged event object with the one from
 * its port, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Set/Set Scrollbar OnValueChanged", "Sets the on value changed on a Scrollbar.")]
	internal sealed class ScrollbarSetOnValueChanged : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				// This assigns a whole event object instead of adding a listener to the existing
				// one. A null from the port is assigned as well.
				scrollbar.onValueChanged = this.onValueChanged.GetValue();
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("onValueChanged", "The on value changed value to set for the Scrollbar.")] private InputPort<Scrollbar.ScrollEvent> onValueChanged = new InputPort<Scrollbar.ScrollEvent>();
	}
}
