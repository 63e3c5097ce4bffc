using System;
using System.Collections.Generic;

namespace Utils.Collections
{
	/// <summary>
	/// A shuffled collection of strings.
	/// </summary>
	public sealed class ShuffledStringCollection : ShuffledCollection<string>
	{
		public ShuffledStringCollection(IEnumerable<string> collection, bool allowDuplicates = false) : base(collection, allowDuplicates) { }
	}
}
