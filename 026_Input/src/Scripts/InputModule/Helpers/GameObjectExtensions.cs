using UnityEngine;
using System;

namespace InputModule.Helpers
{
	internal static class GameObjectExtensions
	{
		/// <summary>
		/// Returns the component of Type type in the GameObject or any of its parents or children.
		/// </summary>
		/// <returns>The component in self or parent or children.</returns>
		/// <typeparam name="T"> The type of Component to retrieve. </typeparam>
		public static T GetComponentInParentOrChildren<T>(this GameObject gameObject)
			where T : Component
		{
			T t = gameObject.GetComponentInParent<T>();
			if (t != null)
				return t;
			t = gameObject.GetComponentInChildren<T>();
			if (t != null)
				return t;
			return default(T);
		}
	}
}
