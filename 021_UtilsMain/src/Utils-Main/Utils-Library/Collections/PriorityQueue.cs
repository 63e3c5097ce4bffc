using System;
using System.Collections;
using System.Collections.Generic;

namespace Utils.Collections
{
	/// <summary>
	/// A queue whose items leave highest priority first, and in the order they came among equal priorities.
	/// Its calls may come from several threads.
	/// </summary>
	public class PriorityQueue<T> : IEnumerable<T>
	{
		private readonly List<KeyValuePair<int, T>> items = new List<KeyValuePair<int, T>>();

		/// <summary>
		/// Gets the number of queued items.
		/// </summary>
		public int Count
		{
			get
			{
				lock(items)
				{
					return items.Count;
				}
			}
		}

		/// <summary>
		/// Adds an item after the items of the same or a higher priority.
		/// </summary>
		public void Enqueue(T item, int priority)
		{
			lock(items)
			{
				int index = items.Count;
				while(index > 0 && items[index - 1].Key < priority)
				{
					index--;
				}
				items.Insert(index, new KeyValuePair<int, T>(priority, item));
			}
		}

		/// <summary>
		/// Removes and returns the item of the highest priority.
		/// </summary>
		public T Dequeue()
		{
			lock(items)
			{
				if(items.Count == 0)
				{
					throw new InvalidOperationException("The queue is empty.");
				}
				T item = items[0].Value;
				items.RemoveAt(0);
				return item;
			}
		}

		/// <summary>
		/// Removes all items.
		/// </summary>
		public void Clear()
		{
			lock(items)
			{
				items.Clear();
			}
		}

		/// <summary>
		/// Enumerates a copy of the queue, in the order the items leave it.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			List<T> copy;
			lock(items)
			{
				copy = items.ConvertAll(pair => pair.Value);
			}
			return copy.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
