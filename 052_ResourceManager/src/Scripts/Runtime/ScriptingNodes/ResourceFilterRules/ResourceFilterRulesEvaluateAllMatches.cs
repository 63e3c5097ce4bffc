/*
 * Counts the resources a rule set matches for a chosen asset type and branches on whether there
 * was at least one match. Both inputs are read with GetValue and null-checked before use; a
 * missing input logs an error, takes neither branch and leaves count unwritten.
 */
using System;
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the ResourceFilterRules.EvaluateAllMatches() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourceFilterRules/ResourceFilterRules Evaluate All Matches", "Evaluates all of the potential matches for these rules and returns the count of matches.")]
	sealed class ResourceFilterRulesEvaluateAllMatches : BranchScriptAction
	{
		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		/// <summary>
		/// Limits choices to UnityEngine.Object subclasses, with IncludeSubclassType and
		/// AllowArrayTypes set to false.
		/// </summary>
		[TypeFilter(SubclassType = typeof(UnityEngine.Object), IncludeSubclassType = false, AllowArrayTypes = false)]
		[ScriptPort("type", "The resource asset type to filter.")]
		readonly InputPort<Type> assetType = new InputPort<Type>();

		[ScriptPort("count", "The resulting count of matches.")]
		readonly OutputPort<int> count = new OutputPort<int>();

		protected override void OnExecuted()
		{
			var ruleSet = rules.GetValue();
			var assetTypeRef = assetType.GetValue();
			if (ruleSet != null)
			{
				if (assetTypeRef != null)
				{
					var cc = ruleSet.EvaluateAllMatches(assetTypeRef);
					count.Value = cc;
					// Example: 3 matches sets count to 3 and takes the true branch; 0 sets count
					// to 0 and takes the false branch.
					if (cc > 0)
						ExecuteOnTrue();
					else
						ExecuteOnFalse();
				}
				else
					LogError("The input port 'type' is null!");
			}
			else
				LogError("The input port 'rules' is null!");
		}
	}
}
