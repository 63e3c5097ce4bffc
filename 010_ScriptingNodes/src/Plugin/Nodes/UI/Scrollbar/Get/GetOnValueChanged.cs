/*
 * Action node that passes a Scrollbar's onValueChanged event object to its output port and marks
 * itself done. The matching Set node can assign such an object back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Get/Get Scrollbar OnValueChanged", "Gets the on value changed from a Scrollbar.")]
	internal sealed class ScrollbarGetOnValueChanged : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				result.Value = scrollbar.onValueChanged;

			}
			else
			{
				// ScrollEvent is a reference type, so the fallback is a typed null. Any downstream
				// node receiving it has to handle null before touching its listeners.
				result.Value = (Scrollbar.ScrollEvent)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("onValueChanged", "The resulting on value changed from the Scrollbar.")] private OutputPort<Scrollbar.ScrollEvent> result = new OutputPort<Scrollbar.ScrollEvent>();
	}
}
