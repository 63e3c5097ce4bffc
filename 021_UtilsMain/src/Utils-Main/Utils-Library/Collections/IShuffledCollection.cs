using System;

namespace Utils.Collections
{
	/// <summary>
	/// A collection whose values are drawn in a random order.
	/// </summary>
	public interface IShuffledCollection
	{
		/// <summary>
		/// Draws the next value.
		/// </summary>
		object NextValue();

		/// <summary>
		/// Starts a new shuffle, so that all values can be drawn again.
		/// </summary>
		void Reset();
	}
}
