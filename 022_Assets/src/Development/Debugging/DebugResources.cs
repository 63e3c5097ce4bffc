/*
 * Logs diagnostics for resource loading that has not finished. FindResourcesWaitingForLoading
 * scans the scene for active ResourceBehaviour components and keeps those whose IsDone is false.
 * PrintResourceLoadingInformation takes that list and, for each behaviour, logs a header line,
 * then passes each referenced Resource to PrintResourceReference. That method logs the resource's
 * name, file, comma-joined tags, loading flags and bundle state. No state is kept between calls,
 * so each call rescans the scene.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ResourceManager;
using ResourceManager.Components;

namespace LearningLibrary
{
    public static class DebugResources
    {
        public static ResourceBehaviour[] FindResourcesWaitingForLoading()
        {
            List<ResourceBehaviour> resourceBehaviours = new List<ResourceBehaviour>();

            ResourceBehaviour[] resourceLoaders = UnityEngine.Object.FindObjectsOfType<ResourceBehaviour>();
            // A null result from the scene search counts as zero loaders, so the method returns an
            // empty array instead of throwing.
            int resourceLoadersCount = resourceLoaders != null ? resourceLoaders.Length : 0;
            for (int i = 0; i < resourceLoadersCount; i++)
            {
                ResourceBehaviour resource = resourceLoaders[i];
                if (resource.IsDone == false)
                {
                    resourceBehaviours.Add(resource);
                }
            }

            return resourceBehaviours.ToArray();
        }

        public static void PrintResourceLoadingInformation()
        {
            ResourceBehaviour[] resourceBehaviours = FindResourcesWaitingForLoading();

            for (int i = 0; i < resourceBehaviours.Length; i++)
            {
                ResourceBehaviour behaviour = resourceBehaviours[i];

                Debug.LogFormat(behaviour, "Resource behaviour {0} is loading {1} resources:", behaviour.gameObject.name, behaviour.ReferencedResourceCount);

                Resource[] resources = behaviour.ReferencedResources;
                // A behaviour whose ReferencedResources is null logs only its header line.
                int resourcesCount = resources != null ? resources.Length : 0;
                for (int r = 0; r < resourcesCount; r++)
                {
                    Resource resource = resources[r];
                    PrintResourceReference(behaviour, resource);

                }
            }
        }

        private static void PrintResourceReference(UnityEngine.Object context, Resource resource)
        {
            StringBuilder resourceTags = new StringBuilder();
            string[] tags = resource.Tags;

            int tagCount = tags != null ? tags.Length : 0;
            for (int t = 0; t < tagCount; t++)
            {
                resourceTags.AppendFormat("{0}", tags[t]);
                // The separator is added only between tags, so tags a, b, c give "a, b, c" with no
                // trailing comma.
                if (t < tagCount - 1)
                {
                    resourceTags.Append(", ");
                }
            }

            Debug.LogFormat(context, "  Referenced resource: {0} ({1}), tags: {2}", resource.Name, resource.FileName, resourceTags.ToString());
            Debug.LogFormat(context, "    IsLoading: {0}  IsLoaded: {1}  BundleID: {2}", resource.IsLoading, resource.IsLoaded, resource.Bundle.AssetBundleID);

            // When the bundle's AssetBundle is not set yet, its loading, loaded and unloading
            // flags are logged instead of its name and main asset.
            if (resource.Bundle.AssetBundle != null)
            {
                var bundle = resource.Bundle.AssetBundle;
                Debug.LogFormat(context, "    AssetBundle: {0}  MainAsset: {1}", bundle.name, bundle.mainAsset);
            }
            else
            {
                Debug.LogFormat(context, "    AssetBundle: null  IsLoading: {0}  IsLoaded: {1}  IsUnloading: {2}", resource.Bundle.IsLoading, resource.Bundle.IsLoaded, resource.Bundle.IsUnloading);
            }
        }
    }
}
