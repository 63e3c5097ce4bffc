using CalmScript;
#if UNITY_EDITOR
#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Returns if this resource has a specific tag.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Resource Has Tag", "Returns if this resource has a specific tag.")]
	internal sealed class ResourceCallHasTag : BranchScriptAction
	{
		/// <summary>
		/// We will call the callback on this action when done.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				if (resource.HasTag(tagName))
				{
					ExecuteOnTrue();
				}
				else
				{
					ExecuteOnFalse();
				}
			}
			else
			{
				LogError("The input 'resource' has not been set!");
				ExecuteOnFalse();
			}
		}

		/// <summary>
		/// Gets the resource.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The Resource.")]
		private InputPort<Resource> resource = new InputPort<Resource>();

		/// <summary>
		/// Gets the tagName.
		/// </summary>
		[CalmScript.ScriptPort("tagName", "The name of the tag.")]
		private InputPort<string> tagName = new InputPort<string>();
	}
}
