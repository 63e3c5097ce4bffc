using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;

namespace ResourceManager
{
	internal static class TypeHelper
	{
		#region Variables
		private static Dictionary<string, Type> cachedTypes = new Dictionary<string, Type>();
		private static Dictionary<Type, bool> runtimeSafeTypes = new Dictionary<Type, bool>();
		private static Dictionary<string, bool> runtimeSafeAssemblies = new Dictionary<string, bool>();
		/// <summary>
		/// Seeded into cachedTypes so FindType resolves these by full name without scanning
		/// assemblies.
		/// </summary>
		private static readonly Type[] DefaultUnityTypes = new Type[]
		{
			typeof(GameObject),
			typeof(Component),
			typeof(Cubemap),
			typeof(Texture),
			typeof(Texture2D),
			typeof(Texture3D),
			typeof(Texture2DArray),
			typeof(Sprite),
			typeof(AudioClip),
			typeof(AudioMixer),
			typeof(AudioMixerGroup),
			typeof(AudioMixerSnapshot)
		};
		#endregion

		#region Constructor
		static TypeHelper()
		{
			InitializeUnityTypes();
		}
		#endregion

		#region Private Methods
		private static void InitializeUnityTypes()
		{
			for (int i = 0; i < DefaultUnityTypes.Length; i++)
			{
				var type = DefaultUnityTypes[i];
				cachedTypes.Add(type.FullName, type);
			}
		}

		/// <summary>
		/// Determines whether the specified type is safe for runtime.
		/// This relies on the type's assembly not being an editor assembly.
		/// </summary>
		/// <returns>
		///		<c>true</c> if is types is safe for runtime; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='type'>Type.</param>
		private static bool IsSafeForRuntime(Type type)
		{
			bool result;
			if (runtimeSafeTypes.TryGetValue(type, out result))
			{
				return result;
			}

			if (!IsSafeForRuntime(type.Assembly))
			{
				runtimeSafeTypes.Add(type, false);
				return false;
			}

			runtimeSafeTypes.Add(type, true);
			return true;
		}

		/// <summary>
		/// Determines whether the specified assembly is safe for runtime.
		/// </summary>
		/// <returns>
		///		<c>true</c> if is assembly is safe for runtime; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='assembly'>Assembly.</param>
		private static bool IsSafeForRuntime(Assembly assembly)
		{
			var assemblyName = assembly.GetName();
			bool result;
			if (runtimeSafeAssemblies.TryGetValue(assemblyName.Name, out result))
			{
				return result;
			}

			// first determine if the whole assembly should be considered for the runtime.
			var ignoreAssemblyAttributes = assembly.GetCustomAttributes(typeof(AssemblyIsEditorAssembly), false);
			if (ignoreAssemblyAttributes != null && ignoreAssemblyAttributes.Length > 0)
			{
				runtimeSafeAssemblies.Add(assemblyName.Name, false);
				return false;
			}

			// This type uses the runtime.
			bool isRuntimeAssembly = !assemblyName.Name.Contains("Editor");
			runtimeSafeAssemblies.Add(assemblyName.Name, isRuntimeAssembly);
			return isRuntimeAssembly;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Finds the type a full type name.
		/// </summary>
		/// <param name="typeName">Type name.</param>
		/// <returns>The type or <c>null</c> if couldn't be found.</returns>
		public static Type FindType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}

			Type result;
			if (cachedTypes.TryGetValue(typeName, out result))
			{
				return result;
			}

			// Only hits are cached, so a name that isn't found rescans every loaded assembly on
			// each call. An assembly that throws while resolving the name is skipped.
			Type type = null;
			var assemblyList = AppDomain.CurrentDomain.GetAssemblies();
			for (int i = 0; i < assemblyList.Length; i++)
			{
				var assembly = assemblyList[i];
				try
				{
					type = assembly.GetType(typeName, false);
					if (type != null)
					{
						break;
					}
				}
				catch
				{
				}
			}
			if (type != null)
			{
				// Cached under FullName, so later calls hit the cache only when they pass that
				// full name.
				cachedTypes.Add(type.FullName, type);
			}

			return type;
		}

		/// <summary>
		/// Finds the types delimited by ';'
		/// </summary>
		/// <param name="typesString">Multiple types delimited by ';'</param>
		/// <returns>The list of found types.</returns>
		public static Type[] FindTypes(string typesString)
		{
			if (string.IsNullOrEmpty(typesString))
			{
				return null;
			}

			// Empty segments such as in "A;;B" are dropped. Unresolved names are logged and
			// skipped. The result is null rather than an empty array when nothing resolves.
			var typeList = typesString.Split(new []{ ';' }, StringSplitOptions.RemoveEmptyEntries);
			var resultList = new List<Type>(typeList.Length);
			for (int i = 0; i < typeList.Length; i++)
			{
				string typeStringName = typeList[i];
				var type = FindType(typeStringName);
				if (type != null)
				{
					resultList.Add(type);
				}
				else
				{
					Debug.LogWarningFormat("Unable to find the type: {0}", typeStringName);
				}
			}
			if (resultList.Count <= 0)
			{
				return null;
			}
			return resultList.ToArray();
		}

		/// <summary>
		/// Gets the type string for a type.
		/// </summary>
		/// <returns>The type string.</returns>
		/// <param name="type">Type.</param>
		public static string GetTypeString(Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			return type.FullName;
		}

		/// <summary>
		/// Gets the types string separated by ';'.
		/// </summary>
		/// <returns>The types string.</returns>
		/// <param name="types">Types.</param>
		public static string GetTypesString(Type[] types)
		{
			// The inverse of FindTypes: full names joined by ';'.
			if (types == null || types.Length == 0)
			{
				return string.Empty;
			}
			var result = new StringBuilder();

			for (int i = 0; i < types.Length; i++)
			{
				if (i > 0)
				{
					result.Append(';');
				}
				result.Append(types[i].FullName);
			}
			return result.ToString();
		}

		/// <summary>
		/// Gets a runtime safe type based on this type and base types to ensure:
		/// 1) A type from an editor assembly is not returned.  This is determined by
		/// identifying assemblies marked with the AssemblyIsEditorAssembly attribute.
		/// 2) The type does not inherit from a type originating in an editor assembly either.
		/// </summary>
		/// <returns>The runtime safe type.</returns>
		/// <param name="type">Type.</param>
		public static Type GetRuntimeSafeType(Type type)
		{
			// Walks up the base types until one comes from a runtime assembly. Reaching object
			// ends the search with null, so object is never returned for an editor type. A type
			// that is already runtime-safe is returned unchanged.
			while (type != null && !IsSafeForRuntime(type))
			{
				type = type.BaseType;
				if (type != null && type.Equals(typeof(object)))
				{
					// the end of the inheritance means there is no match
					type = null;
				}
			}
			return type;
		}

		/// <summary>
		/// Determines whether a type is a matching type.
		/// </summary>
		/// <returns><c>true</c> if this instance is type match the specified type expected type; otherwise, returns <c>false</c>.</returns>
		/// <param name="type">Type.</param>
		/// <param name="expected">Expected type.</param>
		public static bool IsTypeMatch(Type type, Type expected)
		{
			// Matches the exact type or a class derived from it. IsSubclassOf ignores interfaces,
			// so an interface passed as expected matches only itself.
			return type.Equals(expected) || type.IsSubclassOf(expected);
		}
		#endregion
	}
}
