/*
 * Action node that outputs the RectTransform a Scrollbar uses as its handle, then marks itself
 * done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Get/Get Scrollbar HandleRect", "Gets the handle rect from a Scrollbar.")]
	internal sealed class ScrollbarGetHandleRect : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				result.Value = scrollbar.handleRect;

			}
			else
			{
				// An explicit null is written when the Scrollbar is missing, so downstream nodes
				// never see the handle from a previous execution of this node.
				result.Value = (RectTransform)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("handleRect", "The resulting handle rect from the Scrollbar.")] private OutputPort<RectTransform> result = new OutputPort<RectTransform>();
	}
}
