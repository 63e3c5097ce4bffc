/*
 * Spawns an animator controller resource from script inputs and reports both the spawned component
 * and the first resource it references. The rules, parent transform and preload flag go straight
 * to ResourceAnimatorController.SpawnController; when it returns null, both outputs are written as
 * null, and the action completes on either path.
 */
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;
	using ResourceManager.Components;

	/// <summary>
	/// Scripting node for calling the ResourceAnimatorController.SpawnController() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/ResourceAnimatorController/ResourceAnimatorController Spawn Controller", "Spawns an animator controller resource.")]
	sealed class ResourceAnimatorControllerCallSpawnController : ScriptAction
	{
		[ScriptPort("rules", "The resource filtering rules.")]
		readonly InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();

		[ScriptPort("parent", "The parent transform for this animator controller.")]
		readonly InputPort<Transform> parent = new InputPort<Transform>();

		[ScriptPort("assumePreloaded", "If the resource is assumed to be preloaded already.")]
		readonly InputPort<bool> assumePreloaded = new InputPort<bool>(false);

		[ScriptPort("resourceAnimController", "The spawned animation controller resource component.")]
		readonly OutputPort<ResourceAnimatorController> resourceAnimController = new OutputPort<ResourceAnimatorController>();

		[ScriptPort("resource", "The spawned resource.")]
		readonly OutputPort<Resource> resource = new OutputPort<Resource>();

		protected override void OnExecuted()
		{
			var resAnim = ResourceAnimatorController.SpawnController(rules, parent, assumePreloaded);
			if (resAnim != null)
			{
				Resource res = null;
				// Only index 0 is exposed; a component with a reference count of zero still fills
				// resourceAnimController while resource stays null.
				if (resAnim.ReferencedResourceCount > 0) res = resAnim.GetReferencedResource(0);
				resourceAnimController.Value = resAnim;
				resource.Value = res;
			}
			else
			{
				// Writing null on failure means every execution sets both outputs.
				resourceAnimController.Value = null;
				resource.Value = null;
			}
			SetAsDone();
		}
	}
}
