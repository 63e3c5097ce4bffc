using System;
using System.Collections.Generic;

namespace Utils.Collections
{
	/// <summary>
	/// A shuffled collection of floats.
	/// </summary>
	public sealed class ShuffledFloatCollection : ShuffledCollection<float>
	{
		public ShuffledFloatCollection(IEnumerable<float> collection, bool allowDuplicates = false) : base(collection, allowDuplicates) { }
	}
}
