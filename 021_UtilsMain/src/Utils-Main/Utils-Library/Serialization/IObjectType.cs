namespace Utils.Serialization
{
	/// <summary>
	/// The serialized members of a type.
	/// </summary>
	public interface IObjectType
	{
		/// <summary>
		/// Gets all the fields that should be serialized for this type.
		/// </summary>
		IObjectField[] GetAllSerializedFields();

		/// <summary>
		/// Gets the field given its name, or null if there is none.
		/// </summary>
		IObjectField GetField(string fieldName);
	}
}
