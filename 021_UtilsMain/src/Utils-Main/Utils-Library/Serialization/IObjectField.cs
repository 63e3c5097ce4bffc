using System;

namespace Utils.Serialization
{
	/// <summary>
	/// A serialized member of a type.
	/// </summary>
	public interface IObjectField
	{
		/// <summary>
		/// The name of the field.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The type of the field.
		/// </summary>
		Type FieldType { get; }

		/// <summary>
		/// If the field allows for serialization.
		/// </summary>
		bool AllowSerialize { get; }

		/// <summary>
		/// If the field allows for deserialization.
		/// </summary>
		bool AllowDeserialize { get; }

		/// <summary>
		/// Gets if this field should be serialized with the given value.
		/// </summary>
		bool ShouldSerialize(object obj, object value);

		/// <summary>
		/// Gets the value.
		/// </summary>
		object GetValue(object obj);

		/// <summary>
		/// Sets the value, converting it to the field type when needed.
		/// </summary>
		bool SetValue(object obj, object value);
	}
}
