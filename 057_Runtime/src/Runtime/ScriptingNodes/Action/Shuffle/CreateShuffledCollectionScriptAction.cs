/*
 * Script node that builds a shuffled collection from an input array, choosing the collection type
 * on the node from the array's element type. OnModified must run before OnExecuted: it sets
 * collectionType and retypes the dynamic output. It picks a concrete class for float, int, string
 * and GameObject arrays, and a constructed ShuffledCollection<T> for any other element type.
 * OnExecuted then creates that type from the array and the allowDuplicates flag.
 */
using System;
using CalmScript;
using Utils.Collections;
using Utils.Unity.Collections;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Shuffle/Create Shuffled Collection", "Creates a shuffled collection of elements of the given type.")]
	internal sealed class CreateShuffledCollectionScriptAction : ScriptAction
	{
		[ScriptPort("array", "The elements to shuffle.")]
		private InputPort<Array> array = new InputPort<Array>();
		[ScriptPort("allowDuplicates", "If duplicates are allowed, the collection makes sure that "
			+ "the same index in the collection is never selected twice in a row. "
			+ "If duplicates are not allowed, the collection makes sure that "
			+ "the same value in the collection is never selected twice in a row.")]
		private InputPort<bool> allowDuplicates = new InputPort<bool>(false);
		[ScriptPort("collection", "The shuffled collection.")]
		private DynamicOutputPort collection = new DynamicOutputPort();

		/// <summary>
		/// Holds the concrete type to create. Only OnModified sets it, and it is null when the
		/// array port has no known type.
		/// </summary>
		private Type collectionType;

		protected override void OnExecuted()
		{
			Array array = this.array.GetValue();
			if (array != null)
			{
				// Known element types are constructed directly from a cast array; for example, an
				// int[] input gives new ShuffledIntCollection(array, allowDuplicates). Any other
				// type goes through Activator.CreateInstance with the same two arguments.
				if (this.collectionType.Equals(typeof(ShuffledFloatCollection)))
				{
					this.collection.Value = new ShuffledFloatCollection((float[])array, this.allowDuplicates.GetValue());
				}
				else if (this.collectionType.Equals(typeof(ShuffledIntCollection)))
				{
					this.collection.Value = new ShuffledIntCollection((int[])array, this.allowDuplicates.GetValue());
				}
				else if (this.collectionType.Equals(typeof(ShuffledStringCollection)))
				{
					this.collection.Value = new ShuffledStringCollection((string[])array, this.allowDuplicates.GetValue());
				}
				else if (this.collectionType.Equals(typeof(ShuffledGameObjectCollection)))
				{
					this.collection.Value = new ShuffledGameObjectCollection((UnityEngine.GameObject[])array, this.allowDuplicates.GetValue());
				}
				else
				{
					this.collection.Value = Activator.CreateInstance(this.collectionType, array, this.allowDuplicates.GetValue());
				}
			}
			else
			{
				base.LogError("The input port \"array\" is null!");
			}
			base.SetAsDone();
		}

		protected override void OnModified()
		{
			base.OnModified();

			Type arrayType = this.array.GetValueType();
			if (arrayType != null)
			{
				Type elementType = arrayType.GetElementType();

				if (elementType.Equals(typeof(float)))
				{
					Type collectionType = typeof(ShuffledFloatCollection);
					this.collection.ChangeType(this.collectionType = collectionType);
				}
				else if (elementType.Equals(typeof(int)))
				{
					Type collectionType = typeof(ShuffledIntCollection);
					this.collection.ChangeType(this.collectionType = collectionType);
				}
				else if (elementType.Equals(typeof(string)))
				{
					Type collectionType = typeof(ShuffledStringCollection);
					this.collection.ChangeType(this.collectionType = collectionType);
				}
				else if (elementType.Equals(typeof(UnityEngine.GameObject)))
				{
					Type collectionType = typeof(ShuffledGameObjectCollection);
					this.collection.ChangeType(this.collectionType = collectionType);
				}
				else
				{
					Type baseType = typeof(ShuffledCollection<>);
					this.collectionType = baseType.MakeGenericType(elementType);

					// For generic collections the output is typed as the IShuffledCollection
					// interface. collectionType keeps the concrete ShuffledCollection<T> used when
					// the node runs, for example ShuffledCollection<Vector3> for a Vector3[]
					// array.
					Type collectionType = typeof(IShuffledCollection);
					this.collection.ChangeType(collectionType);
				}
			}
			else
			{
				this.collectionType = null;

				Type collectionType = typeof(IShuffledCollection);
				this.collection.ChangeType(collectionType);
			}
		}
	}
}
