/*
 * A script action node that stores the result of Localization.IsRTL on its isRtl output port and
 * completes within one execution.
 */
using CalmScript;

namespace Localization.Nodes
{
	[ScriptNode("Actions/Localization/Get/Localization Get RTL Status", "Returns the current RTL status.")]
	public sealed class LocalizationGetRTL : ScriptAction
	{
		[ScriptPort("isRtl", "True if text should be displayed right to left.")]
		OutputPort<bool> isRtl = new OutputPort<bool>();

		protected override void OnExecuted()
		{
			this.isRtl.Value = Localization.IsRTL();
			this.SetAsDone();
		}
	}
}
