/*
 * Script node that reads the next value from a shuffled collection. OnModified checks the
 * connected collection's type to retype the dynamic next output, and OnExecuted fills that output
 * with NextValue.
 */
using System;
using CalmScript;
using UnityEngine;
using Utils.Collections;
using Utils.Unity.Collections;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Shuffle/Shuffled Collection Get Next", "Gets the next shuffled element from a shuffled collection.")]
	internal sealed class ShuffledCollectionGetNext : ScriptAction
	{
		[ScriptPort("collection", "The collection to get the next element from.")]
		private InputPort<IShuffledCollection> collection = new InputPort<IShuffledCollection>();

		[ScriptPort("next", "The next element.")]
		private DynamicOutputPort next = new DynamicOutputPort();

		protected override void OnExecuted()
		{
			IShuffledCollection collection = this.collection.GetValue();
			if (collection != null)
			{
				this.next.Value = collection.NextValue();
			}
			else
			{
				// When no collection is connected, the output keeps its previous value, because
				// only the log runs before SetAsDone.
				base.LogError("The input port \"collection\" is null!");
			}
			base.SetAsDone();
		}

		protected override void OnModified()
		{
			base.OnModified();

			// The four concrete collection types map to their element types through
			// ShuffledCollection<T>.ElementType, so an int collection gives an int output. Any
			// other or unknown collection type, including a generic ShuffledCollection<T>, falls
			// back to object.
			Type collectionType = this.collection.GetValueType();
			if (collectionType != null)
			{
				if (collectionType.Equals(typeof(ShuffledFloatCollection)))
				{
					this.next.ChangeType(ShuffledCollection<float>.ElementType);
				}
				else if (collectionType.Equals(typeof(ShuffledIntCollection)))
				{
					this.next.ChangeType(ShuffledCollection<int>.ElementType);
				}
				else if (collectionType.Equals(typeof(ShuffledStringCollection)))
				{
					this.next.ChangeType(ShuffledCollection<string>.ElementType);
				}
				else if (collectionType.Equals(typeof(ShuffledGameObjectCollection)))
				{
					this.next.ChangeType(ShuffledCollection<GameObject>.ElementType);
				}
				else
				{
					this.next.ChangeType(typeof(object));
				}
			}
			else
			{
				this.next.ChangeType(typeof(object));
			}
		}
	}
}
