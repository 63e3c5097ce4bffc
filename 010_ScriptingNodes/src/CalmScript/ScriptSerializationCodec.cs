using System;
using System.Collections.Generic;

namespace CalmScript
{
	/// <summary>
	/// Reads and writes the constants of one type in script definitions, for types the loader can't read by itself.
	/// </summary>
	public abstract class ScriptSerializationCodec
	{
		private static readonly Dictionary<Type, ScriptSerializationCodec> codecs = new Dictionary<Type, ScriptSerializationCodec>();

		/// <summary>
		/// Reads a value of the type from its text.
		/// </summary>
		public abstract object Deserialize(Type type, string text);

		/// <summary>
		/// Writes the value as text.
		/// </summary>
		public abstract string Serialize(object value);

		/// <summary>
		/// Makes the codec read and write the constants of the type.
		/// </summary>
		public static void RegisterCodec(Type type, ScriptSerializationCodec codec)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			if (codec == null)
			{
				throw new ArgumentNullException("codec");
			}

			codecs[type] = codec;
		}

		/// <summary>
		/// The codec registered for the type, or null.
		/// </summary>
		internal static ScriptSerializationCodec Find(Type type)
		{
			ScriptSerializationCodec codec;
			return codecs.TryGetValue(type, out codec) ? codec : null;
		}
	}
}
