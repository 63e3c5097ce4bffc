/*
 * Plays a 2D resource sound chosen by an array of resource tags, with a volume, an optional mixer
 * group and a preload flag. ResourceSound.Play2DSound returns the sound component, and the first
 * resource it references, if any, goes to the resource output. When no component is returned, both
 * outputs are set to null before the node is marked done. The node takes no position input.
 */
using CalmScript;
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.Audio;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Actions/ResourceManager/ResourceSound/ResourceSound Play 2D Sound #1",
            "Plays a resource sound at a given position in world space using resource tags.")]
    sealed class ResourceSoundCallPlay2DSound0 : ScriptAction
    {
        [ScriptPort("tags", "The resource tags.")]
        ArrayInputPort<string> tags = new ArrayInputPort<string>();

        /// <summary>
        /// Volume is declared in the 0 to 1 range and defaults to 1, which is full volume.
        /// </summary>
        [Range(0.0f, 1.0f)][ScriptPort("volume", "The desired volume.")]
        InputPort<float> volume = new InputPort<float>(1.0f);

        [AllowNull][ScriptPort("mixerGroup", "The audio mixer group.")]
        InputPort<AudioMixerGroup> mixerGroup = new InputPort<AudioMixerGroup>();

        [ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
        InputPort<bool> assumePreloaded = new InputPort<bool>(false);

        [ScriptPort("resourceSound", "The spawned resource sound component.")]
        OutputPort<ResourceSound> resourceSound = new OutputPort<ResourceSound>();

        [ScriptPort("resource", "The spawned resource.")]
        OutputPort<Resource> resource = new OutputPort<Resource>();

        protected override void OnExecuted()
        {
            // This overload selects the sound by tags. The rules-based node calls the same method
            // with a ResourceFilterRules value instead.
            ResourceSound result = ResourceSound.Play2DSound(tags, this.volume,
                    this.mixerGroup, this.assumePreloaded);

            if (result != null)
            {
                Resource outResource = null;

                // A returned component with no referenced resources still fills the resourceSound
                // output but leaves the resource output null.
                if (result.ReferencedResourceCount > 0)
                {
                    outResource = result.GetReferencedResource(0);
                }

                this.resourceSound.Value = result;
                this.resource.Value = outResource;
            }
            else
            {
                // Both outputs are cleared so a failed play does not leave the previous sound on
                // the ports.
                this.resourceSound.Value = null;
                this.resource.Value = null;
            }

            this.SetAsDone();
        }
    }
}
