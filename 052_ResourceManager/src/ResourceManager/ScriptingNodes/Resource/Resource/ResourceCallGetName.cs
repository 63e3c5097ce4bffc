using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Gets the name from a resource.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Get/Get Resource Name", "Gets the name from a Resource.")]
	internal sealed class ResourceGetName : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				result.Value = resource.Name;
			}
			else
			{
				result.Value = null;
				LogError("The input 'resource' has not been set!");
			}

			SetAsDone();
		}

		/// <summary>
		/// Gets the resource.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The Resource.")]
		private InputPort<Resource> resource = new InputPort<Resource>();

		/// <summary>
		/// Gets the resulting name from the Resource.
		/// </summary>
		[CalmScript.ScriptPort("name", "The resulting name from the Resource.")]
		private OutputPort<string> result = new OutputPort<string>();
	}
}
