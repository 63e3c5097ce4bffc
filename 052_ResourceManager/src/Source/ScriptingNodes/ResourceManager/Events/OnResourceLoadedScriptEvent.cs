/*
 * Script event node that fires when a resource has loaded, optionally only for spawned objects of
 * a chosen type. The filterType input sets both the filter used in Invoke and the declared type of
 * the spawnedObject output, which OnModified retypes whenever the node is edited. Invoke drops the
 * call if the node is busy, or if a filter is set and the spawned object is missing or does not
 * match. Otherwise it fills the three outputs and raises the event.
 */
using CalmScript;
using UnityEngine;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Events/ResourceManager/On Resource Loaded",
                "An event for when a resource has been successfully loaded.")]
    sealed class OnResourceLoadedScriptEvent : ScriptEvent
    {
        /// <summary>
        /// Only Unity Object subtypes, excluding array types, can be chosen as the filter. Null
        /// means no filtering.
        /// </summary>
        [AllowNull][TypeFilter(SubclassType = typeof(Object), AllowArrayTypes = false)]
        [ScriptPort("filterType", "The resource asset type to filter.")]
        InputPort<System.Type> filterType = new InputPort<System.Type>();

        [ScriptPort("resource", "The resource that was loaded.")]
        OutputPort<Resource> resource = new OutputPort<Resource>();

        [ScriptPort("parent", "The transform parent that was assigned the resource.")]
        OutputPort<Transform> parent = new OutputPort<Transform>();

        [ScriptPort("spawnedObject", "The object that was spawned.")]
        DynamicOutputPort spawnedObject = new DynamicOutputPort();

        public OnResourceLoadedScriptEvent()
        {
            // The filter has to be a fixed value on the node, because OnModified reads it at edit
            // time to set the output type.
            this.filterType.AllowBindings = false;

            // The output starts as the base Object type until a filter is chosen.
            this.spawnedObject.ChangeType(typeof(Object));
        }

        protected override void OnModified()
        {
            base.OnModified();

            // For example, choosing GameObject as the filter makes the spawnedObject port a
            // GameObject port. Clearing the filter restores Object.
            System.Type type = this.filterType.GetValue();
            if (type != null)
            {
                this.spawnedObject.ChangeType(type);
            }
            else
            {
                this.spawnedObject.ChangeType(typeof(Object));
            }
        }

        internal void Invoke(Resource resource, Transform parent, Object spawnedObject)
        {
            if (this.IsBusy == true)
            {
                return;
            }

            System.Type filter = this.filterType.GetValue();
            if (filter != null)
            {
                // With a filter set, a null spawned object is rejected. Without one, null is
                // passed through to the output.
                if (spawnedObject == null)
                {
                    return;
                }

                // The runtime type of the spawned object is matched, not the type of the resource,
                // and the comparison is left to TypeHelper.IsTypeMatch.
                System.Type type = spawnedObject.GetType();
                if (TypeHelper.IsTypeMatch(type, filter) == false)
                {
                    return;
                }
            }

            this.resource.Value = resource;
            this.parent.Value = parent;
            this.spawnedObject.Value = spawnedObject;

            this.OnEventOccured();
        }
    }
}
