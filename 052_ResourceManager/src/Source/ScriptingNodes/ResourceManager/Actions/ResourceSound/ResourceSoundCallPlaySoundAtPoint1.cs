/*
 * Plays a resource sound chosen by filtering rules at a world-space position, with a volume, an
 * optional mixer group and a preload flag. The component returned by
 * ResourceSound.PlaySoundAtPoint is published together with the first resource it references. If
 * the call returns null, both outputs become null. The node is marked done after either branch.
 */
using CalmScript;
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.Audio;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Actions/ResourceManager/ResourceSound/ResourceSound Play Sound At Point #2",
            "Plays a resource sound at a given position in world space using filtering rules.")]
    sealed class ResourceSoundCallPlaySoundAtPoint1 : ScriptAction
    {
        [ScriptPort("rules", "The resource filtering rules.")]
        InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

        /// <summary>
        /// Supplied to PlaySoundAtPoint as the world-space point for the sound.
        /// </summary>
        [ScriptPort("position", "The world space position.")]
        InputPort<Vector3> worldPos = new InputPort<Vector3>();

        /// <summary>
        /// Defaults to full volume within the declared 0 to 1 range.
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
            // This is the rules overload of PlaySoundAtPoint. The argument order matches the
            // tags-based node except for the first argument.
            ResourceSound result = ResourceSound.PlaySoundAtPoint(this.rules, this.worldPos,
                    this.volume, this.mixerGroup, this.assumePreloaded);

            if (result != null)
            {
                Resource outResource = null;

                // Only index 0 of the referenced resources is read, and only when the count is
                // above zero. Otherwise the resource output is null.
                if (result.ReferencedResourceCount > 0)
                {
                    outResource = result.GetReferencedResource(0);
                }

                this.resourceSound.Value = result;
                this.resource.Value = outResource;
            }
            else
            {
                // A null result clears both outputs, so a failed call never leaves an earlier
                // sound visible on the ports.
                this.resourceSound.Value = null;
                this.resource.Value = null;
            }

            this.SetAsDone();
        }
    }
}
