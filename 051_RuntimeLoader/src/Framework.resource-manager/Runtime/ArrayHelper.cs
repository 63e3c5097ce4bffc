using System;

namespace ResourceManager
{
	internal static class ArrayHelper
	{
		/// <summary>
		/// Adds the item at the end of the array; a <c>null</c> array becomes an array of the item.
		/// </summary>
		internal static void AddToArray<T>(ref T[] array, T item)
		{
			int length = array != null ? array.Length : 0;
			Array.Resize(ref array, length + 1);
			array[length] = item;
		}

		/// <summary>
		/// Removes the first occurrence of the item from the array.
		/// </summary>
		/// <returns><c>true</c> if the item was found; otherwise, <c>false</c>.</returns>
		internal static bool RemoveFromArray<T>(ref T[] array, T item)
		{
			int index = array != null ? Array.IndexOf(array, item) : -1;
			if (index < 0)
			{
				return false;
			}

			var result = new T[array.Length - 1];
			Array.Copy(array, 0, result, 0, index);
			Array.Copy(array, index + 1, result, index, array.Length - index - 1);
			array = result;
			return true;
		}

		/// <summary>
		/// Sorts the array in place, keeping equal items in their order; a <c>null</c> array is left as it is.
		/// </summary>
		internal static void SafeSortArray<T>(T[] array, Comparison<T> comparison)
		{
			if (array == null)
			{
				return;
			}

			for (int i = 1; i < array.Length; i++)
			{
				T item = array[i];
				int j = i - 1;
				while (j >= 0 && comparison(array[j], item) > 0)
				{
					array[j + 1] = array[j];
					j--;
				}
				array[j + 1] = item;
			}
		}
	}
}
