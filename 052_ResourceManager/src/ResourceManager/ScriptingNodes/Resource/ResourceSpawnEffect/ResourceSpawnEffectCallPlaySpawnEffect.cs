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
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceSpawnEffect/ResourceSpawnEffect Play Spawn Effect", "Plays spawn effect on the given game object. Returns true if the spawn effect was played, false if it couldn't for some reason.")]
	internal sealed class ResourceSpawnEffectCallPlaySpawnEffect : CalmScript.BranchScriptAction
	{
		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			resourceSpawnEffect = resource.GetValue().GetComponent<ResourceManager.Components.ResourceSpawnEffect>();
			if (resourceSpawnEffect != null)
			{
				resourceSpawnEffect.OnFinishedPlayingEffect += OnFinishedPlayingEffect;
				if (!resourceSpawnEffect.PlaySpawnEffect(spawn))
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
		/// Event triggered when spawn effect has finished.
		/// </summary>
		/// <param name="spawn">If the played effect was a spawn, or a despawn</param>
		private void OnFinishedPlayingEffect(bool spawn)
		{
			if (resourceSpawnEffect != null)
			{
				resourceSpawnEffect.OnFinishedPlayingEffect -= OnFinishedPlayingEffect;
				resourceSpawnEffect = null;
			}

			ExecuteOnTrue();
		}

		/// <summary>
		/// Event triggered when the node is deinitialized.
		/// </summary>
		/// <param name="stage">If this is a scene or application deinit event</param>
		protected override void OnDeinit(bool stage)
		{
			base.OnDeinit(stage);

			if (resourceSpawnEffect != null)
			{
				resourceSpawnEffect.OnFinishedPlayingEffect -= OnFinishedPlayingEffect;
				resourceSpawnEffect = null;
			}
		}

		/// <summary>
		/// Gets the resource to play spawn effect from.
		/// </summary>
		[CalmScript.ScriptPort("resource", "The resource game object with the spawn effect to play.")]
		private InputPort<GameObject> resource = new InputPort<GameObject>();

		/// <summary>
		/// Gets if the effect to play is a spawn effect, or a despawn one.
		/// </summary>
		[CalmScript.ScriptPort("spawn", "If the played effect is a spawn. If false, it will be a despawn.")]
		private InputPort<bool> spawn = new InputPort<bool>(true);

		/// <summary>
		/// The resource spawn effect we are playing the effect on.
		/// </summary>
		private ResourceManager.Components.ResourceSpawnEffect resourceSpawnEffect = null;
	}
}
