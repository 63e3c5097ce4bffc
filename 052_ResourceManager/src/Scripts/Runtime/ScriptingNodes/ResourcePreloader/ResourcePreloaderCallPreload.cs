/*
 * Passes a game object name, filter rules, optional parent, asset type and maximum count to
 * ResourcePreloader.Preload and reports the returned preloader component with its first referenced
 * resource. Unlike the spawn nodes, it has no assumePreloaded input. A null result sets both
 * outputs to null, and the action completes either way.
 */
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	using System;
	using CalmScript;
	using ResourceManager.Components;

	/// <summary>
	/// Scripting node for calling the ResourcePreloader.Preload() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourcePreloader/ResourcePreloader Preload", "Preloads resources in the scene.")]
	sealed class ResourcePreloaderCallPreload : ScriptAction
	{
		[ScriptPort("name", "The name of the game object to create.")]
		readonly InputPort<string> name = new InputPort<string>();

		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		[AllowNull]
		[ScriptPort("parent", "The parent transform for this preloader.")]
		readonly InputPort<Transform> parent = new InputPort<Transform>();

		/// <summary>
		/// Same type restriction as the evaluate node: UnityEngine.Object subclasses, with
		/// IncludeSubclassType and AllowArrayTypes off.
		/// </summary>
		[TypeFilter(SubclassType = typeof(UnityEngine.Object), IncludeSubclassType = false, AllowArrayTypes = false)]
		[ScriptPort("assetType", "The asset type to preload.")]
		readonly InputPort<Type> assetType = new InputPort<Type>();

		/// <summary>
		/// Defaults to 0; the node forwards any value, negative included, without clamping.
		/// </summary>
		[ScriptPort("maximumCount", "The maximum count of resources to load. Zero or negative means unlimited count.")]
		readonly InputPort<int> maximumCount = new InputPort<int>(0);

		[ScriptPort("resourcePreloader", "The spawned resource prefab component.")]
		readonly OutputPort<ResourcePreloader> resourcePreloader = new OutputPort<ResourcePreloader>();

		[ScriptPort("resource", "The spawned resource.")]
		readonly OutputPort<Resource> resource = new OutputPort<Resource>();

		protected override void OnExecuted()
		{
			var resPreloader = ResourcePreloader.Preload(name, rules, parent, assetType, maximumCount);
			if (resPreloader != null)
			{
				Resource res = null;
				// Only the first referenced resource is exposed, even when the preloader
				// references several.
				if (resPreloader.ReferencedResourceCount > 0) res = resPreloader.GetReferencedResource(0);
				resourcePreloader.Value = resPreloader;
				resource.Value = res;
			}
			else
			{
				resourcePreloader.Value = null;
				resource.Value = null;
			}
			SetAsDone();
		}
	}
}
