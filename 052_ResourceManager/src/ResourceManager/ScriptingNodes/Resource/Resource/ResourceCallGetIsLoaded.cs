using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Get the is loaded from a resource.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Get/Get Resource IsLoaded", "Gets the is loaded from a Resource.")]
	internal sealed class ResourceGetIsLoaded : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				result.Value = resource.IsLoaded;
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
		/// Gets the resulting is loaded from the Resource.
		/// </summary>
		[CalmScript.ScriptPort("isLoaded", "The resulting is loaded from the Resource.")]
		private OutputPort<bool> result = new OutputPort<bool>();
	}
}
