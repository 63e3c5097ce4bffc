/*
 * Action node that outputs the Selectable a Scrollbar navigates to when moving up, or null for a
 * missing Scrollbar, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Scrollbar Find Selectable On Up", "Calls the Find Selectable On Up in Scrollbar.")]
	internal sealed class ScrollbarCallFindSelectableOnUp : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				// The found Selectable can itself be null when nothing lies in that direction.
				// Both that case and a missing Scrollbar reach the output as null.
				Selectable returnValue = (scrollbar as Selectable).FindSelectableOnUp();
				result.Value = returnValue;
			}
			else
			{
				result.Value = (Selectable)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("result", "The return value.")] private OutputPort<Selectable> result = new OutputPort<Selectable>();
	}
}
