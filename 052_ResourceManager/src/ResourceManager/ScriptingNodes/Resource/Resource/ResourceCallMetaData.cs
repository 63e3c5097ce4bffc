using CalmScript;
#if UNITY_EDITOR
#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Returns a meta-data property from this resource (if any).
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/Resource/Resource Get Meta-Data", "Returns the meta-data property value with a specific name.")]
	internal sealed class ResourceCallGetMetaData : BranchScriptAction
	{
		/// <summary>
		/// We will call the callback on this action when done.
		/// </summary>
		protected override void OnExecuted()
		{
			Resource resource = this.resource.GetValue();
			if (resource != null)
			{
				string value = resource.GetMetaData(propertyName);
				metaValue.Value = value;

				if (value != null)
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
				metaValue.Value = null;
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

		/// <summary>
		/// Gets the meta-data property value.
		/// </summary>
		[CalmScript.ScriptPort("metaValue", "The meta-data property value.")]
		private OutputPort<string> metaValue = new OutputPort<string>();
	}
}
