namespace Utils
{
	/// <summary>
	/// Receives calls around the serialization of an object.
	/// </summary>
	public interface ISerializationCallbacks
	{
		/// <summary>
		/// Called before the object is serialized.
		/// </summary>
		void OnBeforeSerialize();

		/// <summary>
		/// Called after the object has been deserialized.
		/// </summary>
		void OnAfterDeserialize();
	}
}
