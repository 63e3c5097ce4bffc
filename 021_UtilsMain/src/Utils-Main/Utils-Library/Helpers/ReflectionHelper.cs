using System;
using System.Collections.Generic;

namespace Utils.Helpers
{
	/// <summary>
	/// Finds the element types of collection types.
	/// </summary>
	public static class ReflectionHelper
	{
		/// <summary>
		/// Gets the element type of a list type, or null if it is not a generic list.
		/// </summary>
		public static Type GetListElementType(Type listType)
		{
			Type list = FindGenericInterface(listType, typeof(IList<>));
			return list != null ? list.GetGenericArguments()[0] : null;
		}

		/// <summary>
		/// Gets the key and value types of a dictionary type.
		/// </summary>
		/// <returns>
		/// False if it is not a generic dictionary.
		/// </returns>
		public static bool GetDictionaryKeyValueType(Type dictionaryType, out Type keyType, out Type valueType)
		{
			Type dictionary = FindGenericInterface(dictionaryType, typeof(IDictionary<,>));
			if(dictionary == null)
			{
				keyType = null;
				valueType = null;
				return false;
			}

			Type[] arguments = dictionary.GetGenericArguments();
			keyType = arguments[0];
			valueType = arguments[1];
			return true;
		}

		static Type FindGenericInterface(Type type, Type genericInterface)
		{
			if(type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface)
				return type;

			foreach(Type implemented in type.GetInterfaces())
			{
				if(implemented.IsGenericType && implemented.GetGenericTypeDefinition() == genericInterface)
					return implemented;
			}

			return null;
		}
	}
}
