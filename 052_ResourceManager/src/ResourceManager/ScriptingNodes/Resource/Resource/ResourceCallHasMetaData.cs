using CalmScript;
#if UNITY_EDITOR
#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Returns if the resource has a specific meta-data property.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Resource Has Meta-Data", "Returns if there is a meta-data property with a specific name.")]
	internal sealed class ResourceCallHasMetaData : BranchScriptAction
	{
		/// <summary>
		/// We will call the callback on this action when done.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				if (resource.HasMetaData(propertyName))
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
		/// Gets the propertyName.
		/// </summary>
		[CalmScript.ScriptPort("propertyName", "The property name.")]
		private InputPort<string> propertyName = new InputPort<string>();
	}
}
