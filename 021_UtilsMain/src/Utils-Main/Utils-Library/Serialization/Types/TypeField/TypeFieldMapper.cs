using System;
using System.Collections.Generic;

namespace Utils.Serialization
{
	/// <summary>
	/// A field mapper that maps the field of a type.
	/// </summary>
	sealed class TypeFieldMapper : IObjectMapper
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="includePrivate">
		/// If we should include non-public fields.
		/// </param>
		/// <param name="includePublic">
		/// If we should include public fields.
		/// </param>
		public TypeFieldMapper(bool includePrivate, bool includePublic)
		{
			this.includePrivate = includePrivate;
			this.includePublic = includePublic;
		}

		readonly bool includePrivate;
		readonly bool includePublic;

		Dictionary<Type, MappedTypeFields> cachedTypes = new Dictionary<Type, MappedTypeFields>();

		/// <summary>
		/// Gets the object type using the field mapper.
		/// </summary>
		public IObjectType GetTypeMapper(Type type)
		{
			lock(cachedTypes)
			{
				MappedTypeFields mapper;
				if(cachedTypes.TryGetValue(type, out mapper) == false)
				{
					mapper = new MappedTypeFields(type, includePrivate, includePublic);
					cachedTypes.Add(type, mapper);
				}

				return mapper;
			}
		}
	}
}
