using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils.Collections
{
	/// <summary>
	/// A shuffled collection of ints.
	/// </summary>
	public sealed class ShuffledIntCollection : ShuffledCollection<int>
	{
		public ShuffledIntCollection(IEnumerable<int> collection, bool allowDuplicates = false) : base(collection, allowDuplicates) { }

		/// <summary>
		/// Makes a collection of the ints from the minimum up to, but not including, the maximum; of the minimum alone if both are equal.
		/// </summary>
		public ShuffledIntCollection(int rangeMinimum, int rangeMaximum) : base(Enumerable.Range(rangeMinimum, rangeMaximum == rangeMinimum ? 1 : rangeMaximum - rangeMinimum)) { }
	}
}
