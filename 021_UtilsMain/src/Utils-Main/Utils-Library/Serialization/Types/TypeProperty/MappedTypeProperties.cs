using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Utils.Serialization
{
	/// <summary>
	/// An object type created by a type property mapper.
	/// </summary>
	sealed class MappedTypeProperties : IObjectType
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">
		/// The type we want to map.
		/// </param>
		/// <param name="includePrivate">
		/// If we should include non-public properties.
		/// </param>
		/// <param name="includePublic">
		/// If we should include public properties.
		/// </param>
		public MappedTypeProperties(Type type, bool includePrivate, bool includePublic)
		{
			this.type = type;
			GatherProperties(includePrivate, includePublic);
		}

		readonly Type type;

		TypeProperty[] properties;
		TypeProperty[] serializeProperties, deserializeProperties;
		Dictionary<string, TypeProperty> propertyMap;

		/// <summary>
		/// Gathers all serialized fields (that we want to map).
		/// </summary>
		void GatherProperties(bool includePrivate, bool includePublic)
		{
			BindingFlags flags = BindingFlags.Instance;
			if(includePrivate)
				flags |= BindingFlags.NonPublic;
			if(includePublic)
				flags |= BindingFlags.Public;

			PropertyInfo[] typeProperties = type.GetProperties(flags);

			List<TypeProperty> properties = new List<TypeProperty>(typeProperties.Length);
			List<TypeProperty> serializeProperties = new List<TypeProperty>(typeProperties.Length);
			List<TypeProperty> deserializeProperties = new List<TypeProperty>(typeProperties.Length);

			propertyMap = new Dictionary<string, TypeProperty>(typeProperties.Length);

			for(int i=0;i<typeProperties.Length;i++)
			{
				PropertyInfo typeProperty = typeProperties[i];

				// we only do properties that are serializable
				if(typeProperty.PropertyType.IsSerializable == true)
				{
					ParameterInfo[] parameters = typeProperty.GetIndexParameters();
					if(parameters != null && parameters.Length > 0)
					{
						// this is an indexed property. we don't support serializing indexed
						// properties because it's not possible to retrieve its value
						// unless if we know the index beforehand.
						continue;
					}

					TypeProperty property = new TypeProperty(typeProperty);
					properties.Add(property);
					propertyMap.Add(property.Name, property);

					if(property.AllowSerialize == true)
					{
						serializeProperties.Add(property);
					}
					if(property.AllowDeserialize == true)
					{
						deserializeProperties.Add(property);
					}
				}
			}

			this.properties = properties.ToArray();
			this.serializeProperties = serializeProperties.ToArray();
			this.deserializeProperties = deserializeProperties.ToArray();
		}

		/// <summary>
		/// Gets all the fields in this type.
		/// </summary>
		public IObjectField[] GetAllFields()
		{
			return properties;
		}

		/// <summary>
		/// Gets all the fields that should be serialized for this type.
		/// </summary>
		public IObjectField[] GetAllSerializedFields()
		{
			return serializeProperties;
		}

		/// <summary>
		/// Gets all the fields that should be deserialized for this type.
		/// </summary>
		public IObjectField[] GetAllDeserializedFields()
		{
			return deserializeProperties;
		}

		/// <summary>
		/// Gets the field information given the name of the property.
		/// </summary>
		/// <remarks>
		/// Returns null if the field could not be found.
		/// </remarks>
		public IObjectField GetField(string fieldName)
		{
			TypeProperty property;
			if(propertyMap.TryGetValue(fieldName, out property) == true)
				return property;

			return null;
		}

		/// <summary>
		/// Sets the value of the property given the name of the field.
		/// </summary>
		public bool SetFieldValue(object obj, string fieldName, object fieldValue)
		{
			IObjectField field = GetField(fieldName);
			return (field == null) ?
				false : field.SetValue(obj, fieldValue);
		}

		/// <summary>
		/// A serialized property.
		/// </summary>
		internal sealed class TypeProperty : IObjectField
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public TypeProperty(PropertyInfo property)
			{
				this.propertyInfo = property;
				this.propertyType = property.PropertyType;

				this.propertyGetMethodInfo = property.CanRead ? property.GetGetMethod(true) : null;
				this.propertySetMethodInfo = property.CanWrite ? property.GetSetMethod(true) : null;

				// Attempt to retrieve the serialised property attribute.
				object[] customAttributes = property.GetCustomAttributes(typeof(SerializedPropertyAttribute), true);
				if(customAttributes != null && customAttributes.Length > 0)
				{
					SerializedPropertyAttribute spf = customAttributes[0] as SerializedPropertyAttribute;

					this.propertyName = spf.Name ?? property.Name;

					this.allowSerialize = spf.AllowSerialize;
					this.allowDeserialize = spf.AllowDeserialize;
					this.serializeWhenNull = spf.DontSerializeWhenNull == false;
				}
				else
				{
					this.propertyName = property.Name;

					this.allowSerialize = true;
					this.allowDeserialize = true;
					this.serializeWhenNull = true;
				}

				allowSerialize = (allowSerialize && propertyGetMethodInfo != null);
				allowDeserialize = (allowDeserialize && propertySetMethodInfo != null);
			}

			readonly PropertyInfo propertyInfo;

			readonly MethodInfo propertyGetMethodInfo, propertySetMethodInfo;

			readonly Type propertyType;
			readonly string propertyName;
			readonly bool allowSerialize;
			readonly bool allowDeserialize;
			readonly bool serializeWhenNull;

			/// <summary>
			/// The name of the property.
			/// </summary>
			public string Name
			{
				get
				{
					return propertyName;
				}
			}

			/// <summary>
			/// The type of the property.
			/// </summary>
			public Type FieldType
			{
				get
				{
					return propertyType;
				}
			}

			/// <summary>
			/// If the property allows for serialization.
			/// </summary>
			public bool AllowSerialize
			{
				get
				{
					return allowSerialize;
				}
			}

			/// <summary>
			/// If the property allows for deserialization.
			/// </summary>
			public bool AllowDeserialize
			{
				get
				{
					return allowDeserialize;
				}
			}

			/// <summary>
			/// Sets the actual property value.
			/// </summary>
			bool SetPropertyValue(object obj, object value)
			{
				if(propertySetMethodInfo != null)
				{
					propertySetMethodInfo.Invoke(obj, new object[] { value });
					return true;
				}
				return false;
			}

			/// <summary>
			/// Gets if this field should be serialized.
			/// </summary>
			public bool ShouldSerialize(object obj, object value)
			{
				return (serializeWhenNull || value != null);
			}

			/// <summary>
			/// Gets the value.
			/// </summary>
			public object GetValue(object obj)
			{
				if(propertyGetMethodInfo != null)
				{
					return propertyGetMethodInfo.Invoke(obj, null);
				}

				return null;
			}

			/// <summary>
			/// Sets the value.
			/// </summary>
			public bool SetValue(object obj, object value)
			{
				if(value != null)
				{
					Type valueType = value.GetType();
					if(propertyType.IsAssignableFrom(valueType) == true)
					{
						SetPropertyValue(obj, value);
						return true;
					}

					if(propertyType.IsEnum == true &&
						((valueType.IsEnum == false) && valueType.IsPrimitive == true))
					{
						value = Enum.ToObject(propertyType, value);
						SetPropertyValue(obj, value);
						return true;
					}

					if(typeof(IConvertible).IsAssignableFrom(valueType) == true)
					{
						try
						{
							object convertedValue = Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture);

							SetPropertyValue(obj, convertedValue);
							return true;
						}
						catch
						{
							return false;
						}
					}
				}
				else
				{
					SetPropertyValue(obj, value);
					return true;
				}

				return false;
			}
		}
	}
}
