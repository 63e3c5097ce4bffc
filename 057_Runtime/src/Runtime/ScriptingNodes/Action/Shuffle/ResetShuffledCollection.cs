/*
 * Script node that calls Reset on a shuffled collection so its shuffle starts over; when no
 * collection is connected it logs an error instead, and it completes either way.
 */
using CalmScript;
using Utils.Collections;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Shuffle/Reset Shuffled Collection", "Resets the current shuffle, so that all elements can be picked again..")]
	internal sealed class ResetShuffledCollection : ScriptAction
	{
		[ScriptPort("collection", "The collection to get the next element from.")]
		private InputPort<IShuffledCollection> collection = new InputPort<IShuffledCollection>();

		protected override void OnExecuted()
		{
			IShuffledCollection collection = this.collection.GetValue();
			if (collection != null)
			{
				collection.Reset();
			}
			else
			{
				base.LogError("The input port \"collection\" is null!");
			}
			base.SetAsDone();
		}
	}
}
