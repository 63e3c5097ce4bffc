using System;

namespace Utils.Serialization
{
	/// <summary>
	/// Maps types to the members that are serialized.
	/// </summary>
	public interface IObjectMapper
	{
		/// <summary>
		/// Gets the object type of the given type.
		/// </summary>
		IObjectType GetTypeMapper(Type type);
	}
}
