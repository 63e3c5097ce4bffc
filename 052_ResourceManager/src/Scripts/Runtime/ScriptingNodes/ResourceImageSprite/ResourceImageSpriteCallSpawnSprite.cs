/*
 * Creates a new named game object carrying an image sprite resource and reports the component and
 * its first referenced resource. Name, rules, optional parent and preload flag go straight to
 * ResourceImageSprite.SpawnSprite; a null result sets both outputs to null, and the action
 * completes either way.
 */
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;
	using ResourceManager.Components;

	/// <summary>
	/// Scripting node for calling the ResourceImageSprite.SpawnSprite() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourceImageSprite/ResourceImageSprite Spawn Sprite #1", "Spawns an image sprite resource by creating a new game object.")]
	sealed class ResourceImageSpriteCallSpawnSprite : ScriptAction
	{
		[ScriptPort("name", "The name of the game object to create.")]
		readonly InputPort<string> name = new InputPort<string>();

		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		/// <summary>
		/// Marked AllowNull, so the node may run without a parent transform, which it then passes
		/// on as null.
		/// </summary>
		[AllowNull]
		[ScriptPort("parent", "The parent transform for this image sprite.")]
		readonly InputPort<Transform> parent = new InputPort<Transform>();

		[ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		readonly InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		[ScriptPort("resourceImageSprite", "The spawned resource image sprite component.")]
		readonly OutputPort<ResourceImageSprite> resourceImageSprite = new OutputPort<ResourceImageSprite>();

		[ScriptPort("resource", "The spawned resource.")]
		readonly OutputPort<Resource> resource = new OutputPort<Resource>();

		protected override void OnExecuted()
		{
			var resSprite = ResourceImageSprite.SpawnSprite(name, rules, parent, assumePreloaded);
			if (resSprite != null)
			{
				Resource res = null;
				// A zero reference count leaves resource null while resourceImageSprite is still
				// set to the component.
				if (resSprite.ReferencedResourceCount > 0) res = resSprite.GetReferencedResource(0);
				resourceImageSprite.Value = resSprite;
				resource.Value = res;
			}
			else
			{
				resourceImageSprite.Value = null;
				resource.Value = null;
			}
			SetAsDone();
		}
	}
}
