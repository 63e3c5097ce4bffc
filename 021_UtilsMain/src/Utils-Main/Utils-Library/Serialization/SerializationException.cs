using System;

namespace Utils.Serialization
{
	/// <summary>
	/// Thrown when data could not be serialized or deserialized.
	/// </summary>
	public class SerializationException : Exception
	{
		public SerializationException(string message)
			: base(message)
		{
		}
	}
}
