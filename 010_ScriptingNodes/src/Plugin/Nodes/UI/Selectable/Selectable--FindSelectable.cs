/*
 * Action node that asks a Selectable for the nearest Selectable in the direction given by its dir
 * port and outputs the result, or null without a Selectable, then marks itself done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
	[ScriptNode("Actions/UI/Selectable/Selectable Find Selectable", "Calls the Find Selectable in Selectable.")]
	internal sealed class SelectableCallFindSelectable : ScriptAction
	{
		protected override void OnExecuted()
		{
			Selectable selectable = this.selectable.GetValue();
			// dir is read before the null check, so its upstream value is fetched even when the
			// Selectable is missing.
			Vector3 dir = this.dir.GetValue();
			if (selectable != null)
			{
				// For example, dir (0,1,0) searches along +Y. If nothing qualifies, the returned
				// value and so the output are null.
				Selectable returnValue = (selectable as Selectable).FindSelectable(dir);
				result.Value = returnValue;
			}
			else
			{
				result.Value = (Selectable)null;
			}
			this.SetAsDone();
		}

		[ScriptPort("selectable", "The Selectable.")] private InputPort<Selectable> selectable = new InputPort<Selectable>();
		[ScriptPort("dir", "The dir parameter.")] private InputPort<Vector3> dir = new InputPort<Vector3>();
		[ScriptPort("result", "The return value.")] private OutputPort<Selectable> result = new OutputPort<Selectable>();
	}
}
