/*
 * Runs ResourcePrefab.SpawnPrefab with a name, filtering rules, an optional parent and a preload
 * flag, then publishes the outcome on three output ports. On success it outputs the spawned
 * component, its game object and the first resource the component references. On a null result it
 * sets all three outputs to null, so downstream nodes do not see values from an earlier run.
 * SetAsDone is called at the end of each execution, whether or not anything was spawned.
 */
using CalmScript;
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Actions/ResourceManager/ResourcePrefab/ResourcePrefab Spawn Prefab", "Spawns a prefab resource.")]
    sealed class ResourcePrefabCallSpawnPrefab : ScriptAction
    {
        /// <summary>
        /// Becomes the name of the game object that is created for the prefab.
        /// </summary>
        [ScriptPort("name", "The name of the game object to create.")] InputPort<string> name = new InputPort<string>();

        [ScriptPort("rules", "The resource filtering rules.")]
        InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

        [AllowNull][ScriptPort("parent", "The parent transform for this prefab.")]
        InputPort<Transform> parent = new InputPort<Transform>();

        [ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
        InputPort<bool> assumePreloaded = new InputPort<bool>(false);

        [ScriptPort("gameObject", "The created game object.")]
        OutputPort<GameObject> gameObject = new OutputPort<GameObject>();

        [ScriptPort("resourcePrefab", "The spawned resource prefab component.")]
        OutputPort<ResourcePrefab> resourcePrefab = new OutputPort<ResourcePrefab>();

        [ScriptPort("resource", "The spawned resource.")]
        OutputPort<Resource> resource = new OutputPort<Resource>();

        protected override void OnExecuted()
        {
            ResourcePrefab result = ResourcePrefab.SpawnPrefab(this.name, this.rules,
                    this.parent, this.assumePreloaded);

            if (result != null)
            {
                Resource outResource = null;

                // Only the first referenced resource is exposed. If the component references none,
                // the resource output is null while the game object and component outputs are
                // still set.
                if (result.ReferencedResourceCount > 0)
                {
                    outResource = result.GetReferencedResource(0);
                }

                this.gameObject.Value = result.gameObject;
                this.resourcePrefab.Value = result;
                this.resource.Value = outResource;
            }
            else
            {
                // Every output is cleared on failure, because ports keep their last value and
                // would otherwise still hold the previous spawn.
                this.gameObject.Value = null;
                this.resourcePrefab.Value = null;
                this.resource.Value = null;
            }

            // Reached on both paths, so the node completes even when nothing was spawned.
            this.SetAsDone();
        }
    }
}
