using CalmScript;
#if UNITY_EDITOR

#else
#endif

using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Call a ResourceRawImageTexture action node.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceRawImageTexture/ResourceRawImageTexture Spawn Texture", "Spawns a texture resource.")]
	internal sealed class ResourceRawImageTextureCallSpawnTexture : ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			var resourceRawImageTexture = ResourceManager.Components.ResourceRawImageTexture.SpawnTexture(name, rules, parent, assumePreloaded);
			if (resourceRawImageTexture != null)
			{
				Resource rawImageResource = null;
				if (resourceRawImageTexture.ReferencedResourceCount > 0)
				{
					rawImageResource = resourceRawImageTexture.GetReferencedResource(0);
				}

				this.resourceRawImageTexture.Value = resourceRawImageTexture;
				this.resource.Value = rawImageResource;
			}
			else
			{
				this.resourceRawImageTexture.Value = null;
				this.resource.Value = null;
			}

			SetAsDone();
		}

		/// <summary>
		/// Gets the name of the game object to create.
		/// </summary>
		[CalmScript.ScriptPort("name", "The name of the game object to create.")]
		private InputPort<string> name = new InputPort<string>();

		/// <summary>
		/// Gets the resource filtering rules.
		/// </summary>
		[CalmScript.ScriptPort("rules", "The resource filtering rules.")]
		private InputPort<ResourceManager.Rules.ResourceFilterRules> rules = new InputPort<ResourceManager.Rules.ResourceFilterRules>();

		/// <summary>
		/// Gets the parent transform.
		/// This may be null.
		/// </summary>
		[AllowNull]
		[CalmScript.ScriptPort("parent", "The parent transform for this texture.")]
		private InputPort<Transform> parent = new InputPort<Transform>();

		/// <summary>
		/// Gets if this resource is assumed to be preloaded already.
		/// This only affects resources that are non-managed or custom.
		/// </summary>
		[CalmScript.ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		private InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		/// <summary>
		/// Gets the resulting spawned texture resource raw image component.
		/// </summary>
		[CalmScript.ScriptPort("resourceRawImageTexture", "The spawned texture resource raw image component.")]
		private OutputPort<ResourceManager.Components.ResourceRawImageTexture> resourceRawImageTexture = new OutputPort<ResourceManager.Components.ResourceRawImageTexture>();

		/// <summary>
		/// Gets the resulting resource.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The spawned resource.")]
		private OutputPort<Resource> resource = new OutputPort<Resource>();
	}
}
