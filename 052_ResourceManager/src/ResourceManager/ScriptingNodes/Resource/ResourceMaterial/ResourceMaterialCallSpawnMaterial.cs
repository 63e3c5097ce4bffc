using CalmScript;
#if UNITY_EDITOR

#else
#endif

using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Call a ResourceMaterial action node.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceMaterial/ResourceMaterial Spawn Material", "Spawns a material resource.")]
	internal sealed class ResourceMaterialCallSpawnMaterial : ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			var resourceMaterial = ResourceManager.Components.ResourceMaterial.SpawnMaterial(renderer, rules, assumePreloaded);
			if (resourceMaterial != null)
			{
				Resource materialResource = null;
				if (resourceMaterial.ReferencedResourceCount > 0)
				{
					materialResource = resourceMaterial.GetReferencedResource(0);
				}

				this.resourceMaterial.Value = resourceMaterial;
				this.resource.Value = materialResource;
			}
			else
			{
				this.resourceMaterial.Value = null;
				this.resource.Value = null;
			}

			SetAsDone();
		}

		/// <summary>
		/// Gets the renderer to spawn to.
		/// </summary>
		[CalmScript.ScriptPort("renderer", "The renderer to spawn a material for.")]
		private InputPort<Renderer> renderer = new InputPort<Renderer>();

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
		/// Gets the resulting spawned resource material component.
		/// </summary>
		[CalmScript.ScriptPort("resourceMaterial", "The spawned resource material component.")]
		private OutputPort<ResourceManager.Components.ResourceMaterial> resourceMaterial = new OutputPort<ResourceManager.Components.ResourceMaterial>();

		/// <summary>
		/// Gets the resulting resource.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The spawned resource.")]
		private OutputPort<Resource> resource = new OutputPort<Resource>();
	}
}
