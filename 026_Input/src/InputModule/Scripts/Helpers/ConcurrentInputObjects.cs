using UnityEngine;

namespace InputModule.Helpers
{
	/// <summary>
	/// Stores a reference to components that have been touched in slots corresponding to finger id.
	/// </summary>
	internal class ConcurrentInputObjects
	{
		/// <summary>
		/// The number of touches supported by Input.Touches.
		/// </summary>
		private const int MaxNumberOfTouches = 20;

		/// <summary>
		/// The list of input objects.
		/// Indecies correspond to fingerIDs.
		/// </summary>
		private InputComponent[] inputObjects = new InputComponent[MaxNumberOfTouches];

		/// <summary>
		/// Adds an inputObject to the first available slot.
		/// Returns index of added object. If none could be added -1 is returned.
		/// </summary>
		/// <returns>The index of the added object. If none could be found, -1 is returned.</returns>
		/// <param name="inputObject">Input object.</param>
		internal int Add (InputComponent inputObject)
		{
			int index = -1;

			for (int i = 0; i < inputObjects.Length && index == -1; i++)
				if (inputObjects[i] == null)
					index = i;

			if (index >= 0)
				inputObjects[index] = inputObject;

			return index;
		}

		internal bool Remove(InputComponent inputObject)
		{
			int index = IndexOf(inputObject);
			if (index >= 0)
			{
				inputObjects[index] = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the slot of an object.
		/// </summary>
		/// <returns>The index at which the specified object is stored. -1 if it is un indexed.</returns>
		/// <param name="inputObject">Input object.</param>
		internal int IndexOf (InputComponent inputObject)
		{
			int index = -1;

			for (int i = 0; i < inputObjects.Length && index == -1; i++)
				if (ReferenceEquals(inputObject, inputObjects[i]))
					index = i;

			return index;
		}
	}
}
