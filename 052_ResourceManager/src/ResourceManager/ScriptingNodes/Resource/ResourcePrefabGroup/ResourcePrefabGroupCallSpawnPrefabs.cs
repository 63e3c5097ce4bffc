using CalmScript;
#if UNITY_EDITOR

#else
#endif

using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Call a ResourcePrefabGroup action node.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourcePrefabGroup/ResourcePrefabGroup Spawn Prefabs", "Spawns a prefab resource group.")]
	internal sealed class ResourcePrefabGroupCallSpawnPrefabs : ScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			Transform parent = this.parent.GetValue();
			if (parent != null)
			{
				var resourcePrefabGroup = ResourceManager.Components.ResourcePrefabGroup.SpawnPrefabs(rules, mixedPrefabs, allowDuplicates, parent, assumePreloaded);
				if (resourcePrefabGroup != null)
				{
					this.resourcePrefabGroup.Value = resourcePrefabGroup;
					resources.Value = resourcePrefabGroup.ReferencedResources;
				}
				else
				{
					this.resourcePrefabGroup.Value = null;
					resources.Value = null;
				}
			}
			else
			{
				LogError("The input 'parent' is null!");
			}

			SetAsDone();
		}

		/// <summary>
		/// Gets the resource filtering rules.
		/// </summary>
		[CalmScript.ScriptPort("rules", "The resource filtering rules.")]
		private InputPort<ResourceManager.Rules.ResourceFilterRules> rules = new InputPort<ResourceManager.Rules.ResourceFilterRules>();

		/// <summary>
		/// Gets the flag of mixed prefabs.
		/// </summary>
		[CalmScript.ScriptPort("mixedPrefabs", "If each prefab spawn is mixed, otherwise all would be the same.")]
		private InputPort<bool> mixedPrefabs = new InputPort<bool>(true);

		/// <summary>
		/// Gets the flag of allowing duplicates, needed for spawning non-mixed prefabs.
		/// </summary>
		[CalmScript.ScriptPort("allowDuplicates", "If duplicated prefabs are allowed (only used with mixed prefabs).")]
		private InputPort<bool> allowDuplicates = new InputPort<bool>(true);

		/// <summary>
		/// Gets the parent transform
		/// This does not allow null.
		/// </summary>
		[CalmScript.ScriptPort("parent", "The parent transform for this prefab group.")]
		private InputPort<Transform> parent = new InputPort<Transform>();

		/// <summary>
		/// Gets if this resource is assumed to be preloaded already.
		/// This only affects resources that are non-managed or custom.
		/// </summary>
		[CalmScript.ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		private InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		/// <summary>
		/// Gets the resulting component .
		/// </summary>
		[CalmScript.ScriptPort("resourcePrefabGroup", "The created prefab resource group component.")]
		private OutputPort<ResourceManager.Components.ResourcePrefabGroup> resourcePrefabGroup = new OutputPort<ResourceManager.Components.ResourcePrefabGroup>();

		/// <summary>
		/// Gets the resulting resource.
		/// </summary>
		[CalmScript.ScriptPort("resources", "The spawned resources.")]
		private OutputPort<Resource[]> resources = new OutputPort<Resource[]>();
	}
}
