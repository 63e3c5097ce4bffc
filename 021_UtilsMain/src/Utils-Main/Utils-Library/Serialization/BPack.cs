/*
 * Serializes an object graph as a four-byte header followed by one tagged value, where each value
 * opens with a tag byte: 0 for null, 1 to 14 for the simple types at that index in simpleTypes,
 * then array, dictionary and object. WriteValue recurses through dictionaries, lists and the
 * fields that GetMembers picks out, and ReadValue reads the same layout back. ReadValue builds
 * values of the declared target type and falls back to object arrays and string-keyed dictionaries
 * when the target is object. Both directions share the per-type field table that GetMembers caches
 * under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Utils.Serialization;

namespace Utils
{
	/// <summary>
	/// A compact binary serializer. Objects are written as their serializable fields (private ones,
	/// public ones marked with <see cref="SerializedPropertyAttribute"/>, and all public ones when asked),
	/// each under its serialized name with a tagged value, so that a value kept as an object comes back
	/// as the type it was written with.
	/// </summary>
	public static class BPack
	{
		/// <summary>
		/// Deserialize compares all four bytes before reading any value, so data with any other
		/// header is refused with a SerializationException.
		/// </summary>
		private static readonly byte[] header = { (byte)'B', (byte)'P', (byte)'K', 1 };

		// The value tags; a simple type's tag is its index in simpleTypes.
		private const byte NullTag = 0;
		/// <summary>
		/// The container tags follow the last simple index, 14, so a simple type appended to
		/// simpleTypes would need these numbers moved.
		/// </summary>
		private const byte ArrayTag = 15;
		private const byte DictionaryTag = 16;
		private const byte ObjectTag = 17;

		/// <summary>
		/// Entry 0 is null so that SimpleTag can return NullTag for unlisted types; each index is
		/// also the case number in WriteSimple and ReadSimple, so the three must stay in the same
		/// order.
		/// </summary>
		private static readonly Type[] simpleTypes =
		{
			null, typeof(bool), typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
			typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(char), typeof(string), typeof(DateTime)
		};

		/// <summary>
		/// One serializable field: its reflection handle, the mapper that supplies its name and
		/// allow flags, and PublicOnly for public fields without SerializedPropertyAttribute, which
		/// are written only when serializePublicFields is true.
		/// </summary>
		private sealed class Member
		{
			public FieldInfo Field;
			public IObjectField Mapped;
			public bool PublicOnly;
		}

		/// <summary>
		/// Filled once per type by GetMembers, which locks this dictionary itself.
		/// </summary>
		private static readonly Dictionary<Type, Dictionary<string, Member>> members = new Dictionary<Type, Dictionary<string, Member>>();

		#region Serialize

		/// <summary>
		/// Serializes the object into the stream.
		/// </summary>
		public static void Serialize(object obj, Stream stream, bool serializePublicFields = false)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// The writer leaves the stream open, and disposing it flushes what was written.
			using(BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				writer.Write(header);
				WriteValue(writer, obj, serializePublicFields);
			}
		}

		/// <summary>
		/// Serializes the object into bytes.
		/// </summary>
		public static byte[] Serialize(object obj, bool serializePublicFields = false)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				Serialize(obj, stream, serializePublicFields);
				return stream.ToArray();
			}
		}

		private static void WriteValue(BinaryWriter writer, object value, bool serializePublicFields)
		{
			if(value == null)
			{
				writer.Write(NullTag);
				return;
			}

			Type type = value.GetType();
			// An enum is written as its underlying integer; for example, an enum over byte goes
			// out with tag 2, and ReadValue restores it with Enum.ToObject.
			if(type.IsEnum)
			{
				type = Enum.GetUnderlyingType(type);
				value = Convert.ChangeType(value, type);
			}

			// Simple types are checked first, so strings are never written as lists, and
			// IDictionary is tested before IList.
			byte tag = SimpleTag(type);
			if(tag != NullTag)
			{
				writer.Write(tag);
				WriteSimple(writer, tag, value);
			}
			else if(value is IDictionary)
			{
				IDictionary dictionary = (IDictionary)value;
				writer.Write(DictionaryTag);
				// The count is written in 7-bit groups; for example, 300 takes the two bytes 0xAC
				// 0x02.
				writer.Write7BitEncodedInt(dictionary.Count);
				foreach(DictionaryEntry entry in dictionary)
				{
					WriteValue(writer, entry.Key, serializePublicFields);
					WriteValue(writer, entry.Value, serializePublicFields);
				}
			}
			else if(value is IList)
			{
				IList list = (IList)value;
				writer.Write(ArrayTag);
				// This is the simple tag of the declared element type, or 0 for anything else; for
				// example, int[] writes 6 and a list of objects of some class writes 0. The reader
				// uses it only when its target type is object.
				writer.Write(SimpleTag(ElementType(type)));
				writer.Write7BitEncodedInt(list.Count);
				foreach(object item in list)
				{
					WriteValue(writer, item, serializePublicFields);
				}
			}
			else
			{
				// The fields are collected first because their count has to be written before the
				// first name.
				List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();
				foreach(Member member in GetMembers(type).Values)
				{
					// ShouldSerialize can still drop a field that passed these checks, based on
					// its value.
					if(member.Mapped.AllowSerialize && (serializePublicFields || !member.PublicOnly))
					{
						object fieldValue = member.Field.GetValue(value);
						if(member.Mapped.ShouldSerialize(value, fieldValue))
						{
							fields.Add(new KeyValuePair<string, object>(member.Mapped.Name, fieldValue));
						}
					}
				}

				writer.Write(ObjectTag);
				writer.Write7BitEncodedInt(fields.Count);
				foreach(KeyValuePair<string, object> field in fields)
				{
					writer.Write(field.Key);
					WriteValue(writer, field.Value, serializePublicFields);
				}
			}
		}

		private static void WriteSimple(BinaryWriter writer, byte tag, object value)
		{
			switch(tag)
			{
				case 1: writer.Write((bool)value); break;
				case 2: writer.Write((byte)value); break;
				case 3: writer.Write((sbyte)value); break;
				case 4: writer.Write((short)value); break;
				case 5: writer.Write((ushort)value); break;
				case 6: writer.Write((int)value); break;
				case 7: writer.Write((uint)value); break;
				case 8: writer.Write((long)value); break;
				case 9: writer.Write((ulong)value); break;
				case 10: writer.Write((float)value); break;
				case 11: writer.Write((double)value); break;
				case 12: writer.Write((char)value); break;
				case 13: writer.Write((string)value); break;
				// ToBinary keeps the DateTime's Kind, which FromBinary in ReadSimple restores.
				case 14: writer.Write(((DateTime)value).ToBinary()); break;
			}
		}

		#endregion

		#region Deserialize

		/// <summary>
		/// Deserializes an object of the type from the stream.
		/// </summary>
		public static T Deserialize<T>(Stream stream)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			using(BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				// ReadBytes returns fewer bytes at the end of the stream, so the length is checked
				// before the bytes are indexed.
				byte[] read = reader.ReadBytes(header.Length);
				if(read.Length != header.Length || read[0] != header[0] || read[1] != header[1] || read[2] != header[2] || read[3] != header[3])
				{
					throw new SerializationException("The data is not in the BPack format.");
				}

				// The cast throws if the value that was read can't be cast to T.
				return (T)ReadValue(reader, typeof(T));
			}
		}

		/// <summary>
		/// Deserializes an object of the type from the bytes.
		/// </summary>
		public static T Deserialize<T>(byte[] data)
		{
			using(MemoryStream stream = new MemoryStream(data, false))
			{
				return Deserialize<T>(stream);
			}
		}

		/// <summary>
		/// Deserializes an object of the type from the stream; false if the data could not be read.
		/// </summary>
		public static bool TryDeserialize<T>(Stream stream, out T obj)
		{
			// Any failure during reading, whether a wrong header, a stream error or a failed cast,
			// ends up here, and the stream keeps whatever position reading reached.
			try
			{
				obj = Deserialize<T>(stream);
				return true;
			}
			catch(Exception)
			{
				obj = default(T);
				return false;
			}
		}

		private static object ReadValue(BinaryReader reader, Type type)
		{
			byte tag = reader.ReadByte();
			switch(tag)
			{
				case NullTag:
					// For a value-type target, null becomes its default; for example, 0 for an int
					// field.
					return type.IsValueType ? Activator.CreateInstance(type) : null;

				case ArrayTag:
				{
					Type elementType = simpleTypes[reader.ReadByte()] ?? typeof(object);
					int count = reader.Read7BitEncodedInt();
					// A known target type overrides the written element tag, so an int[] read into
					// a List<long> gets long elements.
					if(type != typeof(object))
					{
						elementType = ElementType(type);
					}

					Array array = Array.CreateInstance(elementType, count);
					for(int i = 0; i < count; i++)
					{
						array.SetValue(ReadValue(reader, elementType), i);
					}

					// Arrays, IList and object accept the array as it is; other list types are
					// created and filled item by item.
					if(type.IsAssignableFrom(array.GetType()))
					{
						return array;
					}

					IList list = (IList)CreateInstance(type);
					foreach(object item in array)
					{
						list.Add(item);
					}
					return list;
				}

				case DictionaryTag:
				{
					// The key and value types come from the created dictionary's generic
					// arguments, or are object when it isn't generic; a repeated key overwrites
					// the earlier one.
					IDictionary dictionary = (IDictionary)CreateInstance(type == typeof(object) ? typeof(Dictionary<object, object>) : type);
					Type[] arguments = dictionary.GetType().IsGenericType ? dictionary.GetType().GetGenericArguments() : new[] { typeof(object), typeof(object) };
					int count = reader.Read7BitEncodedInt();
					for(int i = 0; i < count; i++)
					{
						object key = ReadValue(reader, arguments[0]);
						dictionary[key] = ReadValue(reader, arguments[1]);
					}
					return dictionary;
				}

				case ObjectTag:
				{
					// An object read as object, or into a dictionary type, becomes a map from
					// field names to values.
					object obj = CreateInstance(type == typeof(object) ? typeof(Dictionary<string, object>) : type);
					Dictionary<string, Member> typeMembers = obj is IDictionary ? null : GetMembers(type);
					int count = reader.Read7BitEncodedInt();
					for(int i = 0; i < count; i++)
					{
						string name = reader.ReadString();
						Member member;
						if(typeMembers == null)
						{
							((IDictionary)obj)[name] = ReadValue(reader, typeof(object));
						}
						else if(typeMembers.TryGetValue(name, out member) && member.Mapped.AllowDeserialize)
						{
							member.Field.SetValue(obj, ReadValue(reader, member.Field.FieldType));
						}
						else
						{
							// A name with no matching field, or one that may not be deserialized,
							// still has its value read and discarded so that the stream stays
							// aligned.
							ReadValue(reader, typeof(object));
						}
					}
					return obj;
				}

				default:
				{
					object value = ReadSimple(reader, tag);
					if(type.IsInstanceOfType(value))
					{
						return value;
					}
					if(type.IsEnum)
					{
						return Enum.ToObject(type, value);
					}
					// This path widens or narrows between types; for example, tag 6 (int) read
					// into a long field fails the instance check and comes out of ChangeType as a
					// long.
					return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}

		private static object ReadSimple(BinaryReader reader, byte tag)
		{
			switch(tag)
			{
				case 1: return reader.ReadBoolean();
				case 2: return reader.ReadByte();
				case 3: return reader.ReadSByte();
				case 4: return reader.ReadInt16();
				case 5: return reader.ReadUInt16();
				case 6: return reader.ReadInt32();
				case 7: return reader.ReadUInt32();
				case 8: return reader.ReadInt64();
				case 9: return reader.ReadUInt64();
				case 10: return reader.ReadSingle();
				case 11: return reader.ReadDouble();
				case 12: return reader.ReadChar();
				case 13: return reader.ReadString();
				case 14: return DateTime.FromBinary(reader.ReadInt64());
				default: throw new SerializationException("Unknown value tag " + tag + ".");
			}
		}

		#endregion

		#region Types

		private static byte SimpleTag(Type type)
		{
			int index = Array.IndexOf(simpleTypes, type);
			// The index check skips entry 0, so types not in the table map to NullTag.
			return index > 0 ? (byte)index : NullTag;
		}

		private static Type ElementType(Type listType)
		{
			if(listType.IsArray)
			{
				return listType.GetElementType();
			}
			// Non-generic lists report object as their element type.
			return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
		}

		private static object CreateInstance(Type type)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			// Without a parameterless constructor, public or not, the object is created with no
			// constructor run, so its field initializers do not run either.
			return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		/// <summary>
		/// The serializable fields of the type by their serialized names, as the object mappers find them.
		/// </summary>
		private static Dictionary<string, Member> GetMembers(Type type)
		{
			lock(members)
			{
				Dictionary<string, Member> result;
				if(members.TryGetValue(type, out result) == false)
				{
					result = new Dictionary<string, Member>();
					foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						// Fields marked NonSerialized, and fields whose type isn't serializable,
						// are left out.
						if(field.IsNotSerialized == false && field.FieldType.IsSerializable == true)
						{
							IObjectField mapped = new MappedTypeFields.TypeField(field);
							bool marked = field.IsDefined(typeof(SerializedPropertyAttribute), true);
							// Because the mapped name is the key, a later field that maps to the
							// same name replaces the earlier one.
							result[mapped.Name] = new Member { Field = field, Mapped = mapped, PublicOnly = field.IsPublic && !marked };
						}
					}
					members.Add(type, result);
				}
				return result;
			}
		}

		#endregion
	}
}
