using CalmScript;
#if UNITY_EDITOR
#else
#endif

using UnityEngine;

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Call a ResourceSpawnEffect action node.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceSpawnEffect/ResourceSpawnEffect Get Can Play Effect", "Returns if the ResourceSpawnEffect can be played or not.")]
	internal sealed class ResourceSpawnEffectGetCanPlayEffect : CalmScript.BranchScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			var resourceSpawnEffect = resource.GetValue().GetComponent<ResourceManager.Components.ResourceSpawnEffect>();
			if (resourceSpawnEffect != null)
			{
				if (resourceSpawnEffect.CanPlayEffect)
				{
					ExecuteOnTrue();
				}
				else
				{
					ExecuteOnFalse();
				}
			}
			else
			{
				LogWarning("No spawn effect present on the given game object, cannot play spawn effect.");
				ExecuteOnFalse();
			}
		}

		/// <summary>
		/// Gets the resource to get the can play effect from.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The resource game object with the spawn effect to check.")]
		private InputPort<GameObject> resource = new InputPort<GameObject>();
	}
}
