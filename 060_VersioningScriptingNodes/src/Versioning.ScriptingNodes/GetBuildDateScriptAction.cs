/*
 * On execution, copies VersionInfo.BuildDate into the DateTime output port created by the
 * constructor, then marks the action done.
 */
using System;

using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildDateScriptAction : ScriptAction
	{
		public GetBuildDateScriptAction()
		{
			buildDate = new OutputPort<DateTime>();
		}
		
		protected override void OnExecuted()
		{
			buildDate.Value = VersionInfo.BuildDate;
			
			SetAsDone();
		}
	}
}
