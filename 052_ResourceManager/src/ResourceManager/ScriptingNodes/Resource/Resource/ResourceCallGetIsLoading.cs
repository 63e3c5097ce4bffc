using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Get the is loading from a resource.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Get/Get Resource IsLoading", "Gets the is loading from a Resource.")]
	internal sealed class ResourceGetIsLoading : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				result.Value = resource.IsLoading;
			}
			else
			{
				result.Value = false;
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
		/// Gets the resulting is loading from the Resource.
		/// </summary>
		[CalmScript.ScriptPort("isLoading", "The resulting is loading from the Resource.")]
		private OutputPort<bool> result = new OutputPort<bool>();
	}
}
