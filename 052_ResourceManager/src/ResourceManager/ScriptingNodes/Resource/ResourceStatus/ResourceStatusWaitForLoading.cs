using CalmScript;
#if UNITY_EDITOR

#else
#endif

namespace ResourceManager.ScriptingNodes
{
	/// <summary>
	/// Call a ResourceStatus action node.
	/// </summary>
	[CalmScript.ScriptNode("Actions/ResourceManager/ResourceStatus/ResourceStatus Wait For Loading", "Blocks until all resources have finished loading.")]
	internal sealed class ResourceStatusWaitForLoading : CalmScript.ScriptAction
	{
		/// <summary>
		/// Gets how many frames to wait without any of the resources loading before setting the action to done.
		/// </summary>
		private const int FramesToWait = 2;

		/// <summary>
		/// Event triggered when the node is first executed.
		/// </summary>
		protected override void OnExecuted()
		{
			//Do nothing
		}

		/// <summary>
		/// Update this action.
		/// </summary>
		/// <param name="dt">Time since last update</param>
		public override void Update(float dt)
		{
			base.Update(dt);

			//Check if any of the resources are currently loading.
			//If not wait for frames and then continue
			//Else wait until done
			if (!ResourceStatus.IsLoading)
			{
				framesWithoutLoading++;
				if (framesWithoutLoading >= FramesToWait)
				{
					SetAsDone();
				}
			}
			else
			{
				framesWithoutLoading = 0;
			}
		}

		/// <summary>
		/// How many frames have passed without any of the resources loading.
		/// </summary>
		private int framesWithoutLoading = 0;
	}
}
