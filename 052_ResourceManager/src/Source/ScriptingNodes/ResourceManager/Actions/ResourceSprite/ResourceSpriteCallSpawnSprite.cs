/*
 * Runs ResourceSprite.SpawnSprite with a name, filtering rules, an optional parent and a preload
 * flag. It outputs the returned sprite component and the first resource that component references.
 * Unlike the prefab node, it has no game object output. A null result clears both outputs, and the
 * node is marked done after either branch.
 */
using CalmScript;
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Actions/ResourceManager/ResourceSprite/ResourceSprite Spawn Sprite #1",
            "Spawns a sprite resource by creating a new game object.")]
    sealed class ResourceSpriteCallSpawnSprite : ScriptAction
    {
        /// <summary>
        /// Becomes the name of the new game object that holds the sprite.
        /// </summary>
        [ScriptPort("name", "The name of the game object to create.")] InputPort<string> name = new InputPort<string>();

        [ScriptPort("rules", "The resource filtering rules.")]
        InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

        [AllowNull][ScriptPort("parent", "The parent transform for this sprite.")]
        InputPort<Transform> parent = new InputPort<Transform>();

        [ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
        InputPort<bool> assumePreloaded = new InputPort<bool>(false);

        [ScriptPort("resourceSprite", "The spawned resource sprite component.")]
        OutputPort<ResourceSprite> resourceSprite = new OutputPort<ResourceSprite>();

        [ScriptPort("resource", "The spawned resource.")]
        OutputPort<Resource> resource = new OutputPort<Resource>();

        protected override void OnExecuted()
        {
            // The ports are passed to SpawnSprite in the order name, rules, parent and preload
            // flag.
            ResourceSprite result = ResourceSprite.SpawnSprite(this.name, this.rules,
                    this.parent, this.assumePreloaded);

            if (result != null)
            {
                Resource outResource = null;

                // When the component references no resources, the resource output is null while
                // the sprite output is still set.
                if (result.ReferencedResourceCount > 0)
                {
                    outResource = result.GetReferencedResource(0);
                }

                this.resourceSprite.Value = result;
                this.resource.Value = outResource;
            }
            else
            {
                // Both outputs are reset when nothing was spawned, so earlier results do not
                // remain on the ports.
                this.resourceSprite.Value = null;
                this.resource.Value = null;
            }

            this.SetAsDone();
        }
    }
}
