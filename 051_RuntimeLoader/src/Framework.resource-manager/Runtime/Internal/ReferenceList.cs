using System.Collections.Generic;

namespace ResourceManager.Internal
{
	/// <summary>
	/// The references held on a resource or a bundle, each counted once.
	/// </summary>
	internal sealed class ReferenceList<T> where T : class
	{
		private readonly List<T> references = new List<T>();

		internal int Count
		{
			get
			{
				return references.Count;
			}
		}

		/// <summary>
		/// Adds the reference.
		/// </summary>
		internal void Add(T reference)
		{
			if (!references.Contains(reference))
			{
				references.Add(reference);
			}
		}

		/// <summary>
		/// Removes the reference.
		/// </summary>
		/// <returns><c>true</c> if it was the last reference; otherwise, <c>false</c>.</returns>
		internal bool Remove(T reference)
		{
			return references.Remove(reference) && references.Count == 0;
		}
	}
}
