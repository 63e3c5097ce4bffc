using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils.Collections
{
	/// <summary>
	/// A collection whose values are drawn in a random order, each once before any is drawn again.
	/// Without duplicates, equal values are kept once and the same value is never drawn twice in a row;
	/// with duplicates, every element is kept and the same element is never drawn twice in a row.
	/// </summary>
	public class ShuffledCollection<T> : IShuffledCollection
	{
		private readonly T[] values;
		private readonly int[] order;
		private readonly Random random = new Random();
		private int drawn = 0;
		private int last = -1;

		/// <summary>
		/// Gets the type of the values.
		/// </summary>
		public static Type ElementType
		{
			get { return typeof(T); }
		}

		public ShuffledCollection(IEnumerable<T> collection, bool allowDuplicates = false)
		{
			if(collection == null)
			{
				throw new ArgumentNullException("collection");
			}

			values = allowDuplicates ? collection.ToArray() : collection.Distinct().ToArray();
			order = new int[values.Length];
			for(int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
		}

		public object NextValue()
		{
			if(values.Length == 0)
			{
				throw new InvalidOperationException("The shuffled collection is empty.");
			}

			if(drawn == order.Length)
			{
				drawn = 0;
			}

			// Draws among the values not drawn yet in this shuffle (order[drawn..]), and puts the one drawn at order[drawn].
			int pick;
			do
			{
				pick = random.Next(drawn, order.Length);
			}
			while(order.Length > 1 && order[pick] == last);

			last = order[pick];
			order[pick] = order[drawn];
			order[drawn] = last;
			drawn++;
			return values[last];
		}

		public void Reset()
		{
			drawn = 0;
		}
	}
}
