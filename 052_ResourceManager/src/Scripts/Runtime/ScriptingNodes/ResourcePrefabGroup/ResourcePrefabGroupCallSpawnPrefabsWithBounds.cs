/*
 * Spawns a group of prefab resources under a required parent transform with bounds settings and
 * reports the group component and every resource it references. The parent is read and
 * null-checked first; without it an error is logged, nothing is spawned and the outputs are left
 * unwritten, yet the action still completes. Otherwise all seven inputs go to
 * ResourcePrefabGroup.SpawnPrefabsWithBounds, and a null group sets both outputs to null.
 */
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the ResourcePrefabGroup.SpawnPrefabsWithBounds() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourcePrefabGroup/ResourcePrefabGroup Spawn Prefabs With Bounds", "Spawns a prefab resource group with spawn bounds.")]
	sealed class ResourcePrefabGroupCallSpawnPrefabsWithBounds : ScriptAction
	{
		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		/// <summary>
		/// Both this and allowDuplicates default to true.
		/// </summary>
		[ScriptPort("mixedPrefabs", "If each prefab spawn is mixed, otherwise all would be the same.")]
		readonly InputPort<bool> mixedPrefabs = new InputPort<bool>(true);

		[ScriptPort("allowDuplicates", "If duplicated prefabs are allowed (only used with mixed prefabs).")]
		readonly InputPort<bool> allowDuplicates = new InputPort<bool>(true);

		[ScriptPort("parent", "The parent transform for this prefab group.")]
		readonly InputPort<Transform> parent = new InputPort<Transform>();

		[AllowOnlyPositive]
		[ScriptPort("boundsSize", "The size in Unity units to scale the resource to.")]
		readonly InputPort<float> boundsSize = new InputPort<float>(1);

		[ScriptPort("positionInBounds", "The way the resource is to be positioned within the spawn bounds.")]
		readonly InputPort<ResourcePrefabSpawnBounds.Positioning> positionInBounds = new InputPort<ResourcePrefabSpawnBounds.Positioning>(ResourcePrefabSpawnBounds.Positioning.Center);

		[ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		readonly InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		[ScriptPort("resourcePrefabGroup", "The created prefab resource group component.")]
		readonly OutputPort<ResourcePrefabGroup> resourcePrefabGroup = new OutputPort<ResourcePrefabGroup>();

		[ScriptPort("resources", "The spawned resources.")]
		readonly OutputPort<Resource[]> resources = new OutputPort<Resource[]>();

		protected override void OnExecuted()
		{
			// Only the parent is read with GetValue for a null check; the other ports are passed
			// to the spawn call as they are.
			var parentRef = parent.GetValue();
			if (parentRef != null)
			{
				var resGroup = ResourcePrefabGroup.SpawnPrefabsWithBounds(rules, mixedPrefabs, allowDuplicates,
					parentRef, boundsSize, positionInBounds, assumePreloaded);
				if (resGroup != null)
				{
					resourcePrefabGroup.Value = resGroup;
					// Unlike the single-resource nodes, the whole ReferencedResources array is
					// exposed, not just the first entry.
					resources.Value = resGroup.ReferencedResources;
				}
				else
				{
					resourcePrefabGroup.Value = null;
					resources.Value = null;
				}
			}
			else
				LogError("The input 'parent' is null!");

			// Reached on both paths, so the action completes even when parent was null.
			SetAsDone();
		}
	}
}
