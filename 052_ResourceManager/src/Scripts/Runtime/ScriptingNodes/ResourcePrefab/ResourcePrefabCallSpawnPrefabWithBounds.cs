/*
 * Spawns a prefab resource onto a new named game object with a bounds size and positioning, and
 * reports the game object, the prefab component and its first referenced resource. All six inputs
 * are forwarded to ResourcePrefab.SpawnPrefabWithBounds in one call; a null result sets all three
 * outputs to null, and the action completes either way.
 */
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the ResourcePrefab.SpawnPrefabWithBounds() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourcePrefab/ResourcePrefab Spawn Prefab With Bounds", "Spawns a prefab resource with spawn bounds.")]
	sealed class ResourcePrefabCallSpawnPrefabWithBounds : ScriptAction
	{
		[ScriptPort("name", "The name of the game object to create.")]
		readonly InputPort<string> name = new InputPort<string>();

		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		[AllowNull]
		[ScriptPort("parent", "The parent transform for this prefab.")]
		readonly InputPort<Transform> parent = new InputPort<Transform>();

		/// <summary>
		/// Marked AllowOnlyPositive and defaults to 1 unit.
		/// </summary>
		[AllowOnlyPositive]
		[ScriptPort("boundsSize", "The size in Unity units to scale the resource to.")]
		readonly InputPort<float> boundsSize = new InputPort<float>(1);

		/// <summary>
		/// Defaults to Center when left unchanged.
		/// </summary>
		[ScriptPort("positionInBounds", "The way the resource is to be positioned within the spawn bounds.")]
		readonly InputPort<ResourcePrefabSpawnBounds.Positioning> positionInBounds = new InputPort<ResourcePrefabSpawnBounds.Positioning>(ResourcePrefabSpawnBounds.Positioning.Center);

		[ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		readonly InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		[ScriptPort("gameObject", "The created game object.")]
		readonly OutputPort<GameObject> gameObject = new OutputPort<GameObject>();

		[ScriptPort("resourcePrefab", "The spawned resource prefab component.")]
		readonly OutputPort<ResourcePrefab> resourcePrefab = new OutputPort<ResourcePrefab>();

		[ScriptPort("resource", "The spawned resource.")]
		readonly OutputPort<Resource> resource = new OutputPort<Resource>();

		protected override void OnExecuted()
		{
			var resPrefab = ResourcePrefab.SpawnPrefabWithBounds(name, rules, parent, boundsSize, positionInBounds, assumePreloaded);
			if (resPrefab != null)
			{
				Resource res = null;
				if (resPrefab.ReferencedResourceCount > 0) res = resPrefab.GetReferencedResource(0);
				// gameObject is the object the returned component sits on, read through Unity's
				// Component.gameObject, so it is only read once resPrefab is known not to be null.
				gameObject.Value = resPrefab.gameObject;
				resourcePrefab.Value = resPrefab;
				resource.Value = res;
			}
			else
			{
				// All three outputs are nulled together, keeping them consistent with one another
				// on failure.
				gameObject.Value = null;
				resourcePrefab.Value = null;
				resource.Value = null;
			}
			SetAsDone();
		}
	}
}
