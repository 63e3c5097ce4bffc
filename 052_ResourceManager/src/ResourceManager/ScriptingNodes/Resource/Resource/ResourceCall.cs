using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Gets the extension from a resource.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Get/Get Resource Extension", "Gets the extension from a Resource.")]
	internal sealed class ResourceGetExtension : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				result.Value = resource.Extension;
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
		/// Gets the resulting extension from the Resource.
		/// </summary>
		[CalmScript.ScriptPort("extension", "The resulting extension from the Resource.")]
		private OutputPort<string> result = new OutputPort<string>();
	}
}
