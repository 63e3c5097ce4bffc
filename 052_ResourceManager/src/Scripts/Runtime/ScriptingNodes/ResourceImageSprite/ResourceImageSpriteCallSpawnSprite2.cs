/*
 * Spawns an image sprite resource onto an existing UI Image component supplied on a port, using
 * the SpawnSprite overload that takes the Image, rules and preload flag, with no name or parent
 * input. The returned component and its first referenced resource go to the outputs, both become
 * null on a null result, and the action always completes.
 */
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;
	using ResourceManager.Components;

	/// <summary>
	/// Scripting node for calling the ResourceImageSprite.SpawnSprite() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourceImageSprite/ResourceImageSprite Spawn Sprite #2", "Spawns an image sprite resource on an UI image component.")]
	sealed class ResourceImageSpriteCallSpawnSprite2 : ScriptAction
	{
		/// <summary>
		/// Unlike the parent port of the other sprite node, this port carries no AllowNull
		/// attribute.
		/// </summary>
		[ScriptPort("image", "The UI image component.")]
		readonly InputPort<Image> image = new InputPort<Image>();

		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		[ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		readonly InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		[ScriptPort("resourceImageSprite", "The spawned resource image sprite component.")]
		readonly OutputPort<ResourceImageSprite> resourceImageSprite = new OutputPort<ResourceImageSprite>();

		[ScriptPort("resource", "The spawned resource.")]
		readonly OutputPort<Resource> resource = new OutputPort<Resource>();

		protected override void OnExecuted()
		{
			var resSprite = ResourceImageSprite.SpawnSprite(image, rules, assumePreloaded);
			if (resSprite != null)
			{
				Resource res = null;
				// Only the first referenced resource is reported; with none, resource stays null.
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
