using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Create resource filtering rules.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceFilterRules/ResourceFilterRules Create", "Creates resource filtering rules from an array of rules.")]
	internal sealed class ResourceFilterRulesCreate : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			var rules = this.rules.GetValue() ?? ResourceManager.Rules.ResourceFilterRule.EmptyArray;
			result.Value = new ResourceManager.Rules.ResourceFilterRules(rules);

			SetAsDone();
		}

		/// <summary>
		/// Gets the rules.
		/// </summary>
		[AllowNull]
		[CalmScript.ScriptPort("rules", "The rules.")]
		private ArrayInputPort<ResourceManager.Rules.ResourceFilterRule> rules = new ArrayInputPort<ResourceManager.Rules.ResourceFilterRule>();

		/// <summary>
		/// Gets the result.
		/// </summary>
		[CalmScript.ScriptPort("result", "The resource filtering rules.")]
		private OutputPort<ResourceManager.Rules.ResourceFilterRules> result = new OutputPort<ResourceManager.Rules.ResourceFilterRules>();
	}
}
