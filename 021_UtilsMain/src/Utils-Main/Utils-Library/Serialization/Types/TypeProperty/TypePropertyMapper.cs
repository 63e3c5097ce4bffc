using System;
using System.Collections.Generic;

namespace Utils.Serialization
{
	/// <summary>
	/// A property mapper that maps the properties of a type.
	/// </summary>
	sealed class TypePropertyMapper : IObjectMapper
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="includePrivate">
		/// If we should include non-public properties.
		/// </param>
		/// <param name="includePublic">
		/// If we should include public properties.
		/// </param>
		public TypePropertyMapper(bool includePrivate, bool includePublic)
		{
			this.includePrivate = includePrivate;
			this.includePublic = includePublic;
		}

		readonly bool includePrivate;
		readonly bool includePublic;

		/// <summary>
		/// Gets the object type using the property mapper.
		/// </summary>
		public IObjectType GetTypeMapper(Type type)
		{
			// The lock makes sure each type is built and added at most once when callers run
			// concurrently.
			lock(cachedTypes)
			{
				MappedTypeProperties mapper;
				if(cachedTypes.TryGetValue(type, out mapper) == false)
				{
					mapper = new MappedTypeProperties(type, includePrivate, includePublic);
					cachedTypes.Add(type, mapper);
				}

				return mapper;
			}
		}

		/// <summary>
		/// The cache belongs to each instance, so mappers with different include flags never share
		/// mapped types.
		/// </summary>
		readonly Dictionary<Type, MappedTypeProperties> cachedTypes = new Dictionary<Type, MappedTypeProperties>();
	}
}
