/*
 * Script node that creates a ShuffledIntCollection over an integer range, places it on the
 * collection output, and then completes.
 */
using CalmScript;
using Utils.Collections;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Shuffle/Create Shuffled Int Collection", "Creates a shuffled collection of ints within a range. " + "The value of rangeMinimum is included, while the value of rangeMaximum is not. " + "If rangeMinimum equals rangeMaximum, rangeMinimum becomes the only element in the collection.")]
	internal sealed class CreateShuffledIntCollectionScriptAction : ScriptAction
	{
		[ScriptPort("rangeMinimum", "The inclusive lower bound of the range.")]
		private InputPort<int> rangeMinimum = new InputPort<int>(0);
		[ScriptPort("rangeMaximum", "The exclusive upper bound of the range. Must be greater than or equal to rangeMinimum.")]
		private InputPort<int> rangeMaximum = new InputPort<int>();
		[ScriptPort("collection", "The shuffled collection.")]
		private OutputPort<ShuffledIntCollection> collection = new OutputPort<ShuffledIntCollection>();

		protected override void OnExecuted()
		{
			// Both bounds go straight to the constructor. Per the node description the minimum is
			// inclusive and the maximum exclusive, so 2 and 5 give the values 2, 3 and 4.
			this.collection.Value = new ShuffledIntCollection(this.rangeMinimum.GetValue(), this.rangeMaximum.GetValue());
			base.SetAsDone();
		}
	}
}
