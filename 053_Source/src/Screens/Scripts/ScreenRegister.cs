/*
 * Maps screen IDs to screen instances, and separately maps screen IDs to lists of bundle names. A
 * duplicate ID is rejected with a logged error and the first screen is kept. Unregistering by
 * instance removes every ID that maps to that instance. Lookups give null for an unknown ID, and
 * bundle lists don't depend on whether the screen is registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Screens
{
	public class ScreenRegister
	{
		private Dictionary<string, IScreen> registeredScreens = new Dictionary<string, IScreen>();
		private Dictionary<string, List<string>> screenBundles = new Dictionary<string, List<string>>();

		public void RegisterScreen(string screenID, IScreen screen)
		{
			if (registeredScreens.ContainsKey(screenID))
			{
				Debug.LogErrorFormat("Screens: Screen with ID {0} already registered.", screenID);
			}
			else
			{
				registeredScreens[screenID] = screen;
			}
		}

		public void UnregisterScreen(IScreen screen)
		{
			// The keys are gathered first because removing entries from the dictionary while the
			// foreach runs would break its enumerator.
			List<string> ids = new List<string>();

			foreach (KeyValuePair<string, IScreen> value in registeredScreens)
			{
				if (object.Equals(value.Value, screen))
				{
					ids.Add(value.Key);
				}
			}

			for (int i = 0, length = ids.Count; i < length; i++)
			{
				UnregisterScreen(ids[i]);
			}
		}

		public IScreen GetScreenWithID(string screenID)
		{
			IScreen screen = null;
			registeredScreens.TryGetValue(screenID, out screen);

			return screen;
		}

		public void RegisterBundleForScreen(string screenID, string bundle)
		{
			List<string> bundles = null;
			// The list is created the first time a bundle is recorded for an ID.
			if (!screenBundles.TryGetValue(screenID, out bundles))
			{
				bundles = new List<string>();
				screenBundles.Add(screenID, bundles);
			}
			
			if (!bundles.Contains(bundle))
			{
				bundles.Add(bundle);
			}
		}

		public string[] GetBundlesForScreen(string screenID)
		{
			// Returns null, not an empty array, when no bundle was recorded for the ID.
			string[] result = null;
			List<string> bundles = null;
			if (screenBundles.TryGetValue(screenID, out bundles))
			{
				result = bundles.ToArray();
			}

			return result;
		}

		/// <summary>
		/// Throws for an unknown ID. The public overload only passes keys it has just found, so it
		/// never triggers this.
		/// </summary>
		private void UnregisterScreen(string screenID)
		{
			IScreen screen = null;
			if (!registeredScreens.TryGetValue(screenID, out screen))
			{
				string exceptionMessage = string.Format("Screens: Screen with ID {0} not registered.", screenID);
				throw new System.InvalidOperationException(exceptionMessage);
			}

			registeredScreens.Remove(screenID);
		}
	}
}
