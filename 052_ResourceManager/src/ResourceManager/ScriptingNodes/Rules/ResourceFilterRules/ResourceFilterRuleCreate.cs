using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Create resource filtering rule.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceFilterRules/ResourceFilterRule Create", "Creates a resource filtering rule.")]
	internal sealed class ResourceFilterRuleCreate : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			string filterText = this.filterText.GetValue() ?? string.Empty;
			result.Value = new ResourceManager.Rules.ResourceFilterRule(ruleType, reversed, filterText, isGlobalParameter);

			SetAsDone();
		}

		/// <summary>
		/// Gets the rule type.
		/// </summary>
		[CalmScript.ScriptPort("ruleType", "The rule type.")]
		private InputPort<ResourceManager.Rules.ResourceRuleTypes> ruleType = new InputPort<ResourceManager.Rules.ResourceRuleTypes>(ResourceManager.Rules.ResourceRuleTypes.HasTag);

		/// <summary>
		/// Gets if the rule is reversed.
		/// </summary>
		[CalmScript.ScriptPort("reversed", "If the rule is reversed.")]
		private InputPort<bool> reversed = new InputPort<bool>(false);

		/// <summary>
		/// Gets the filter text.
		/// </summary>
		[AllowNull]
		[CalmScript.ScriptPort("filterText", "The rule filter text.")]
		private InputPort<string> filterText = new InputPort<string>();

		/// <summary>
		/// Gets if the filter text is the name of a global parameter.
		/// </summary>
		[CalmScript.ScriptPort("isGlobalParameter", "If the filter text is actually the name of a global parameter.")]
		private InputPort<bool> isGlobalParameter = new InputPort<bool>(false);

		/// <summary>
		/// Gets the result.
		/// </summary>
		[CalmScript.ScriptPort("result", "The resource filtering rule.")]
		private OutputPort<ResourceManager.Rules.ResourceFilterRule> result = new OutputPort<ResourceManager.Rules.ResourceFilterRule>();
	}
}
