/*
 * A last-in, first-out record of screen activations, where each activation holds an ID, a
 * parameter and an optional bundle array. The end of the list is the top. On an empty stack, Peek
 * gives an empty string and Pop gives null, so neither throws. Contains checks every entry by ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Screens
{
	public class ScreenStack
	{
		private List<ScreenActivation> screenList = new List<ScreenActivation>();

		public void Push(string screenID, object parameter)
		{
			// The overload without bundles stores null for them.
			ScreenActivation activation = new ScreenActivation(screenID, parameter, null);
			screenList.Add(activation);
		}

		public void Push(string screenID, object parameter, string[] bundles)
		{
			ScreenActivation activation = new ScreenActivation(screenID, parameter, bundles);
			screenList.Add(activation);
		}

		public string Peek()
		{
			string screenID = string.Empty;

			int length = screenList.Count;
			if (length > 0)
			{
				ScreenActivation topScreen = screenList[length - 1];
				screenID = topScreen.ID;
			}

			return screenID;
		}

		public ScreenActivation Pop()
		{
			ScreenActivation screen = null;

			int length = screenList.Count;
			if (length > 0)
			{
				screen = screenList[length - 1];
				screenList.RemoveAt(length - 1); // Remove top screen
			}

			return screen;
		}

		public bool Contains(string screenID)
		{
			bool result = false;
			int length = screenList.Count;
			// Stops at the first match. For example, with IDs "a" and "b" on the stack,
			// Contains("b") is true.
			for (int i = 0; i < length; i++)
			{
				ScreenActivation activation = screenList[i];
				if (string.Equals(screenID, activation.ID))
				{
					result = true;
					break;
				}
			}

			return result;
		}
	}
}
