/*
 * Action node that asks a Scrollbar for the Selectable below it in UI navigation and outputs the
 * answer, or null when no Scrollbar is given, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Scrollbar Find Selectable On Down", "Calls the Find Selectable On Down in Scrollbar.")]
	internal sealed class ScrollbarCallFindSelectableOnDown : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				// The call goes through the Selectable type, but FindSelectableOnDown is virtual,
				// so any override on the runtime type still decides the result.
				Selectable returnValue = (scrollbar as Selectable).FindSelectableOnDown();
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
