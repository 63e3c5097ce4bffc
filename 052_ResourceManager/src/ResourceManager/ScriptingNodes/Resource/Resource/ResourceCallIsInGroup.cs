using CalmScript;
#if UNITY_EDITOR
#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Returns if this resource is in a specific group.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Resource Is In Group", "Returns if this resource is in a specific group.")]
	internal sealed class ResourceCallIsInGroup : BranchScriptAction
	{
		/// <summary>
		/// We will call the callback on this action when done.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				if (resource.IsInGroup(groupName))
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
		/// Gets the group name.
		/// </summary>
		[CalmScript.ScriptPort("groupName", "The group name.")]
		private InputPort<string> groupName = new InputPort<string>();
	}
}
