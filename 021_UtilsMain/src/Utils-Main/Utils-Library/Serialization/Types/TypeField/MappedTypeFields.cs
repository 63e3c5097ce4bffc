using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Utils.Serialization
{
	/// <summary>
	/// An object type created by a type field mapper.
	/// </summary>
	sealed class MappedTypeFields : IObjectType
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">
		/// The type we want to map.
		/// </param>
		/// <param name="includePrivate">
		/// If we should include non-public fields.
		/// </param>
		/// <param name="includePublic">
		/// If we should include public fields.
		/// </param>
		public MappedTypeFields(Type type, bool includePrivate, bool includePublic)
		{
			this.type = type;
			GatherFields(includePrivate, includePublic);
		}

		readonly Type type;

		TypeField[] fields;
		TypeField[] serializeFields, deserializeFields;
		Dictionary<string, TypeField> fieldMap;

		/// <summary>
		/// Gathers all serialized fields (that we want to map).
		/// </summary>
		void GatherFields(bool includePrivate, bool includePublic)
		{
			BindingFlags flags = BindingFlags.Instance;
			if(includePrivate)
				flags |= BindingFlags.NonPublic;
			if(includePublic)
				flags |= BindingFlags.Public;

			FieldInfo[] typeFields = type.GetFields(flags);

			List<TypeField> fields = new List<TypeField>(typeFields.Length);
			List<TypeField> serializeFields = new List<TypeField>(typeFields.Length);
			List<TypeField> deserializeFields = new List<TypeField>(typeFields.Length);

			fieldMap = new Dictionary<string, TypeField>(typeFields.Length);

			for(int i=0;i<typeFields.Length;i++)
			{
				FieldInfo typeField = typeFields[i];

				// ignore Nonserialized fields
				if(typeField.IsNotSerialized == false)
				{
					// we only do serializable fields (sanity check)
					if(typeField.FieldType.IsSerializable == true)
					{
						TypeField field = new TypeField(typeField);
						fields.Add(field);
						fieldMap.Add(field.Name, field);

						if(field.AllowSerialize == true)
						{
							serializeFields.Add(field);
						}
						if(field.AllowDeserialize == true)
						{
							deserializeFields.Add(field);
						}
					}
				}
			}

			this.fields = fields.ToArray();
			this.serializeFields = serializeFields.ToArray();
			this.deserializeFields = deserializeFields.ToArray();
		}

		/// <summary>
		/// Gets all the fields in this type.
		/// </summary>
		public IObjectField[] GetAllFields()
		{
			return fields;
		}

		/// <summary>
		/// Gets all the fields that should be serialized for this type.
		/// </summary>
		public IObjectField[] GetAllSerializedFields()
		{
			return serializeFields;
		}

		/// <summary>
		/// Gets all the fields that should be deserialized for this type.
		/// </summary>
		public IObjectField[] GetAllDeserializedFields()
		{
			return deserializeFields;
		}

		/// <summary>
		/// Gets the field information given the name of the field.
		/// </summary>
		/// <remarks>
		/// Returns null if the field could not be found.
		/// </remarks>
		public IObjectField GetField(string fieldName)
		{
			TypeField Field;
			if(fieldMap.TryGetValue(fieldName, out Field) == true)
				return Field;

			return null;
		}

		/// <summary>
		/// Sets the value of the field given the name of the field.
		/// </summary>
		public bool SetFieldValue(object obj, string fieldName, object fieldValue)
		{
			IObjectField field = GetField(fieldName);
			return (field == null) ?
				false : field.SetValue(obj, fieldValue);
		}

		/// <summary>
		/// A serialized field.
		/// </summary>
		internal sealed class TypeField : IObjectField
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public TypeField(FieldInfo field)
			{
				this.fieldInfo = field;
				this.fieldType = field.FieldType;
				
				// Attempt to retrieve the serialised property attribute.
				object[] customAttributes = field.GetCustomAttributes(typeof(SerializedPropertyAttribute), true);
				if(customAttributes != null && customAttributes.Length > 0)
				{
					SerializedPropertyAttribute spf = customAttributes[0] as SerializedPropertyAttribute;
					
					this.fieldName = spf.Name ?? field.Name;

					this.allowSerialize = spf.AllowSerialize;
					this.allowDeserialize = spf.AllowDeserialize;
					this.serializeWhenNull = spf.DontSerializeWhenNull == false;
				}
				else
				{
					this.fieldName = field.Name;

					this.allowSerialize = true;
					this.allowDeserialize = true;
					this.serializeWhenNull = true;
				}
			}

			readonly FieldInfo fieldInfo;
			readonly Type fieldType;
			readonly string fieldName;
			readonly bool allowSerialize;
			readonly bool allowDeserialize;
			readonly bool serializeWhenNull;

			/// <summary>
			/// The name of the field.
			/// </summary>
			public string Name
			{
				get
				{
					return fieldName;
				}
			}

			/// <summary>
			/// The type of the field.
			/// </summary>
			public Type FieldType
			{
				get
				{
					return fieldType;
				}
			}

			/// <summary>
			/// If the field allows for serialization.
			/// </summary>
			public bool AllowSerialize
			{
				get
				{
					return allowSerialize;
				}
			}

			/// <summary>
			/// If the field allows for deserialization.
			/// </summary>
			public bool AllowDeserialize
			{
				get
				{
					return allowDeserialize;
				}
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
				return fieldInfo.GetValue(obj);
			}

			/// <summary>
			/// Sets the value.
			/// </summary>
			public bool SetValue(object obj, object value)
			{
				if(value != null)
				{
					Type valueType = value.GetType();
					if(fieldType.IsAssignableFrom(valueType) == true)
					{
						fieldInfo.SetValue(obj, value);
						return true;
					}

					if(fieldType.IsEnum == true &&
						((valueType.IsEnum == false) && valueType.IsPrimitive == true))
					{
						value = Enum.ToObject(fieldType, value);
						fieldInfo.SetValue(obj, value);
						return true;
					}

					if(typeof(IConvertible).IsAssignableFrom(valueType) == true)
					{
						try
						{
							object convertedValue = Convert.ChangeType(value, fieldType, CultureInfo.InvariantCulture);

							fieldInfo.SetValue(obj, convertedValue);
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
					fieldInfo.SetValue(obj, null);
					return true;
				}

				return false;
			}
		}
	}
}
