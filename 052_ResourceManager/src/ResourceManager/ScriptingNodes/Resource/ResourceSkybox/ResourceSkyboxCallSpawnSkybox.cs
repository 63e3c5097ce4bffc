using CalmScript;
#if UNITY_EDITOR

#else
#endif

using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Call a ResourceSkybox action node.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceSkybox/ResourceSkybox Spawn Skybox", "Spawns a skybox resource.")]
	internal sealed class ResourceSkyboxCallSpawnSkybox : ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			var resourceSkybox = ResourceManager.Components.ResourceSkybox.SpawnSkybox(parent, rules, assumePreloaded);
			if (resourceSkybox != null)
			{
				Resource skyboxResource = null;
				if (resourceSkybox.ReferencedResourceCount > 0)
				{
					skyboxResource = resourceSkybox.GetReferencedResource(0);
				}

				this.resourceSkybox.Value = resourceSkybox;
				this.resource.Value = skyboxResource;
			}
			else
			{
				this.resourceSkybox.Value = null;
				this.resource.Value = null;
			}

			SetAsDone();
		}

		/// <summary>
		/// Gets the parent transform.
		/// </summary>
		[CalmScript.ScriptPort("parent", "The parent transform for this skybox.")]
		private InputPort<Transform> parent = new InputPort<Transform>();

		/// <summary>
		/// Gets the resource filtering rules.
		/// </summary>
		[CalmScript.ScriptPort("rules", "The resource filtering rules.")]
		private InputPort<ResourceManager.Rules.ResourceFilterRules> rules = new InputPort<ResourceManager.Rules.ResourceFilterRules>();

		/// <summary>
		/// Gets if this resource is assumed to be preloaded already.
		/// This only affects resources that are non-managed or custom.
		/// </summary>
		[CalmScript.ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		private InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		/// <summary>
		/// Gets the resulting spawned resource skybox component.
		/// </summary>
		[CalmScript.ScriptPort("resourceSkybox", "The spawned resource skybox component.")]
		private OutputPort<ResourceManager.Components.ResourceSkybox> resourceSkybox = new OutputPort<ResourceManager.Components.ResourceSkybox>();

		/// <summary>
		/// Gets the resulting resource.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The spawned resource.")]
		private OutputPort<Resource> resource = new OutputPort<Resource>();
	}
}
