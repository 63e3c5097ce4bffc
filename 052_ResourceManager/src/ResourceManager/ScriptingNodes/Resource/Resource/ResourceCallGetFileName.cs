using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Get the file name from a resource.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Get/Get Resource FileName", "Gets the file name from a Resource.")]
	internal sealed class ResourceGetFileName : CalmScript.ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				result.Value = resource.FileName;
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
		/// Gets the resulting file name from the Resource.
		/// </summary>
		[CalmScript.ScriptPort("fileName", "The resulting file name from the Resource.")]
		private OutputPort<string> result = new OutputPort<string>();
	}
}
