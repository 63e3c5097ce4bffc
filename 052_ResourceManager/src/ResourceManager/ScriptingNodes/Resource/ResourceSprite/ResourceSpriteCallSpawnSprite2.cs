using CalmScript;
#if UNITY_EDITOR

#else
#endif

using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Call a ResourceSprite action node.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceSprite/ResourceSprite Spawn Sprite #2", "Spawns a sprite resource on a sprite renderer.")]
	internal sealed class ResourceSpriteCallSpawnSprite2 : ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			var resourceSprite = ResourceManager.Components.ResourceSprite.SpawnSprite(renderer, rules, assumePreloaded);
			if (resourceSprite != null)
			{
				Resource spriteResource = null;
				if (resourceSprite.ReferencedResourceCount > 0)
				{
					spriteResource = resourceSprite.GetReferencedResource(0);
				}

				this.resourceSprite.Value = resourceSprite;
				this.resource.Value = spriteResource;
			}
			else
			{
				this.resourceSprite.Value = null;
				this.resource.Value = null;
			}

			SetAsDone();
		}

		/// <summary>
		/// Gets the sprite renderer.
		/// </summary>
		[CalmScript.ScriptPort("renderer", "The sprite renderer.")]
		private InputPort<SpriteRenderer> renderer = new InputPort<SpriteRenderer>();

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
		/// Gets the resulting spawned resource sprite component.
		/// </summary>
		[CalmScript.ScriptPort("resourceSprite", "The spawned resource sprite component.")]
		private OutputPort<ResourceManager.Components.ResourceSprite> resourceSprite = new OutputPort<ResourceManager.Components.ResourceSprite>();

		/// <summary>
		/// Gets the resulting resource.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The spawned resource.")]
		private OutputPort<Resource> resource = new OutputPort<Resource>();
	}
}
