namespace Utils.Serialization
{
	/// <summary>
	/// The serialized members of a type.
	/// </summary>
	public interface IObjectType
	{
		/// <summary>
		/// Gets all the fields in this type.
		/// </summary>
		IObjectField[] GetAllFields();

		/// <summary>
		/// Gets all the fields that should be serialized for this type.
		/// </summary>
		IObjectField[] GetAllSerializedFields();

		/// <summary>
		/// Gets all the fields that should be deserialized for this type.
		/// </summary>
		IObjectField[] GetAllDeserializedFields();

		/// <summary>
		/// Gets the field given its name, or null if there is none.
		/// </summary>
		IObjectField GetField(string fieldName);

		/// <summary>
		/// Sets the value of the field given its name.
		/// </summary>
		bool SetFieldValue(object obj, string fieldName, object fieldValue);
	}
}
