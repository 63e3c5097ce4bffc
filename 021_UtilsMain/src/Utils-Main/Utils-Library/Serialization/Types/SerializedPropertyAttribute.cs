using System;

namespace Utils
{
	/// <summary>
	/// An attribute that marks a field or property for serialization and deserialization.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class SerializedPropertyAttribute : Attribute
	{
		/// <summary>
		/// Create an attribute to allow a private field to be marked for serialization
		/// and deserialization.
		/// </summary>
		public SerializedPropertyAttribute()
		{
			name = null;
		}

		/// <summary>
		/// Creates an attribute to allow a private field to be marked for serialization
		/// and deserialization with a custom name.
		/// </summary>
		public SerializedPropertyAttribute(string name)
		{
			this.name = name;
		}

		readonly string name;

		bool allowSerialize = true;
		bool allowDeserialize = true;
		bool dontSerializeWhenNull;

		/// <summary>
		/// The field name used for serialization and deserialization.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// If the field is allowed to be serialized.
		/// </summary>
		public bool AllowSerialize
		{
			get
			{
				return allowSerialize;
			}
			set
			{
				allowSerialize = value;
			}
		}

		/// <summary>
		/// If the field is allowed to be deserialized.
		/// </summary>
		public bool AllowDeserialize
		{
			get
			{
				return allowDeserialize;
			}
			set
			{
				allowDeserialize = value;
			}
		}

		/// <summary>
		/// If the field is not to be included in serialization when its value is null.
		/// </summary>
		public bool DontSerializeWhenNull
		{
			get
			{
				return dontSerializeWhenNull;
			}
			set
			{
				dontSerializeWhenNull = value;
			}
		}
	}
}
