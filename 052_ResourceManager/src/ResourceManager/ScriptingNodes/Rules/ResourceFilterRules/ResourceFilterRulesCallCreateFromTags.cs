using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Create resource filtering rules from tags.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceFilterRules/ResourceFilterRules Create From Tags", "Creates resource filtering rules from specific tags.")]
	internal sealed class ResourceFilterRulesCallCreateFromTags : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			result.Value = ResourceManager.Rules.ResourceFilterRules.CreateFromTags(tags);

			SetAsDone();
		}

		/// <summary>
		/// Gets the tags.
		/// </summary>
		[CalmScript.ScriptPort("tags", "The tags.")]
		private ArrayInputPort<string> tags = new ArrayInputPort<string>();

		/// <summary>
		/// Gets the result.
		/// </summary>
		[CalmScript.ScriptPort("result", "The resource filtering rules.")]
		private OutputPort<ResourceManager.Rules.ResourceFilterRules> result = new OutputPort<ResourceManager.Rules.ResourceFilterRules>();
	}
}
