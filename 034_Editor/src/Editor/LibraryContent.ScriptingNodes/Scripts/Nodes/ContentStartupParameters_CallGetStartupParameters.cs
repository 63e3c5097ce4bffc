/*
 * Script action node that looks up the startup parameters for one key and publishes them as a
 * CommonStartupParameter array. The key comes from an input port. The ContentStartupParameters
 * object is fetched from ContentApplication on first execution and cached, and the node completes
 * after the output is set.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/Startup Parameters/ContentStartupParameters Get Startup Parameters", "Retrieve array of startup parameters with key.")]
	internal sealed class ContentStartupParametersCallGetStartupParameters : ScriptAction
	{
		/* Ports */
		
		[ScriptPort("parameterKey", "The key matching retrieved startup parameters.")]
		private InputPort<string> parameterKeyPort = new InputPort<string>();

		/// <summary>
		/// Unlike the Get All variant, this output holds only the entries matching parameterKey.
		/// </summary>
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
			// The lookup runs only while the field is null; every later execution reuses the first
			// instance.
			if(startupParameters == null)
				startupParameters = ContentApplication.ContentStartupParameters;
			
			string parameterKey = parameterKeyPort.GetValue();
			// The key is passed unchanged to GetStartupParameters, and whatever array it returns
			// goes straight to the output without a null or empty check.
			CommonStartupParameter[] result = startupParameters.GetStartupParameters(parameterKey);
			startupParametersPort.Value = result;
			
			SetAsDone();
		}
	}
}
