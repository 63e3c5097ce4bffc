/*
 * Script action node that fetches every startup parameter as a CommonStartupParameter array and
 * publishes it on its output port, then completes. It looks up the ContentStartupParameters object
 * on first execution and caches it in a field for later runs.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/Startup Parameters/ContentStartupParameters Get All Startup Parameters", "Retrieve array of all startup parameters.")]
	internal sealed class ContentStartupParametersCallGetAllStartupParameters : ScriptAction
	{
		/* Ports */
		
		[ScriptPort("startupParameters", "Array of startup parameters.")]
		private OutputPort<CommonStartupParameter[]> startupParametersPort = new OutputPort<CommonStartupParameter[]>();
		
		/* Member variables. */
		
		private ContentStartupParameters startupParameters = null;
		
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The cache means a change of ContentApplication.ContentStartupParameters after the
			// first run is not picked up by this node.
			if(startupParameters == null)
				startupParameters = ContentApplication.ContentStartupParameters;
			
			// The array is assigned to the output as returned, so a null or empty result reaches
			// downstream nodes unchanged.
			CommonStartupParameter[] result = startupParameters.GetAllStartupParameters();
			startupParametersPort.Value = result;

			SetAsDone();
		}
	}
}
