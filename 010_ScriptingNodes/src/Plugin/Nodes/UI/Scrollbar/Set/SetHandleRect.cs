/*
 * Action node that assigns the RectTransform from its handleRect port as a connected Scrollbar's
 * handle, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Scrollbar/Set/Set Scrollbar HandleRect", "Sets the handle rect on a Scrollbar.")]
	internal sealed class ScrollbarSetHandleRect : ScriptAction
	{
		protected override void OnExecuted()
		{
			Scrollbar scrollbar = this.scrollbar.GetValue();
			if (scrollbar != null)
			{
				// Only the Scrollbar is checked, so a null RectTransform from the port is handed
				// to handleRect as given.
				scrollbar.handleRect = this.handleRect.GetValue();
			}
			this.SetAsDone();
		}

		[ScriptPort("scrollbar", "The Scrollbar.")] private InputPort<Scrollbar> scrollbar = new InputPort<Scrollbar>();
		[ScriptPort("handleRect", "The handle rect value to set for the Scrollbar.")] private InputPort<RectTransform> handleRect = new InputPort<RectTransform>();
	}
}
