/*
 * Reads and writes JSON by reflection. The Deserialize and TryDeserialize overloads wrap a string,
 * Stream or TextReader, build a fresh Context and call DeserializeItem, which picks a reader
 * either from the target type or, when no type is given, from the next character. The Serialize
 * overloads call SerializeItem, which recurses through arrays, lists, dictionaries and objects,
 * and pretty-prints with newlines and tabs unless optimized is set. Object fields on both sides
 * come from an IObjectMapper, which defaults to ObjectMappers.AllFieldMapper.
 * ISerializationCallbacks hooks run before lists, dictionaries and objects are written and after
 * they are filled. Parsing is one pass with one character of lookahead: each sub-reader consumes
 * its own value and leaves the following separator for the enclosing loop.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using Utils.Helpers;
using Utils.Serialization;

namespace Utils
{
	public static class Json
	{
		/// <summary>
		/// Epoch used by TryParseDateTime when a date arrives as a bare unsigned number, which is
		/// read as milliseconds after this instant; for example 1500 becomes the epoch plus 1.5
		/// seconds.
		/// </summary>
		private static readonly DateTime UnixStartDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Quoted literals keep the dashes, colons, T, dot and Z fixed under any culture, and fff
		/// keeps milliseconds. SerializeValue converts to UTC before formatting, so the trailing Z
		/// holds, and TryParseDateTime tries this exact layout first.
		/// </summary>
		private const string JsonDateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";

		//--------------------------------------------------------------------------
		// Private

		private static readonly Type listType = typeof(IList);
		/// <summary>
		/// Together with listType, these are non-generic interfaces tested with IsAssignableFrom,
		/// so any collection that implements IList or IDictionary takes the list or dictionary
		/// path, even if it also has fields of its own.
		/// </summary>
		private static readonly Type dictionaryType = typeof(IDictionary);

		/// <summary>
		/// Handles for exact-type tests: a type's TypeHandle is compared against these, so only the
		/// exact type matches and no subclass or implementing type does.
		/// </summary>
		private static readonly RuntimeTypeHandle stringTypeHandle = typeof(string).TypeHandle;
		private static readonly RuntimeTypeHandle objectTypeHandle = typeof(object).TypeHandle;
		private static readonly RuntimeTypeHandle dateTimeTypeHandle = typeof(DateTime).TypeHandle;
		private static readonly RuntimeTypeHandle listGenericTypeHandle = typeof(System.Collections.Generic.IList<>).TypeHandle;
		private static readonly RuntimeTypeHandle dictGenericTypeHandle = typeof(System.Collections.Generic.IDictionary<,>).TypeHandle;
		/// <summary>
		/// Compared against GetGenericTypeDefinition() of a type, so int?, DateTime? and any other
		/// Nullable&lt;T&gt; all match this one open handle.
		/// </summary>
		private static readonly RuntimeTypeHandle nullableTypeHandle = typeof(Nullable<>).TypeHandle;
		
		/// <summary>
		/// Read only by the TryDeserialize overloads: when true, they pass the exception they
		/// caught to Logging.LogException before returning false. Being static, it applies to every
		/// caller at once.
		/// </summary>
		private static bool enableLogging = false;
		public static bool EnableLogging
		{
			get { return enableLogging; }
			set { enableLogging = value; }
		}
		
		//--------------------------------------------------------------------------
		// Deserialization Context

		private class Context
		{
			/// <summary>
			/// Per-call parse state, created anew by each public Deserialize overload. optimized
			/// turns SkipWhitespace off, but the array, list, dictionary and object loops still
			/// step over whitespace between items themselves.
			/// </summary>
			public readonly bool optimized;
			public readonly IObjectMapper mapper;

			/// <summary>
			/// Scratch builder reused by every DeserializeText call in one parse. It is cleared at
			/// the start of each string and copied out with ToString, so one string's text never
			/// carries into the next.
			/// </summary>
			public StringBuilder sb = new StringBuilder();
			/// <summary>
			/// Fixed buffer for one scalar token in DeserializeValue. A token that reaches 200
			/// characters throws a SerializationException; the buffer does not grow.
			/// </summary>
			public char[] valueChars = new char[200];

			public Context(bool optimized, IObjectMapper mapper)
			{
				this.optimized = optimized;
				// A null mapper falls back to ObjectMappers.AllFieldMapper, the same default the
				// public overloads use.
				this.mapper = mapper != null ? mapper : ObjectMappers.AllFieldMapper;
			}
		}

		//--------------------------------------------------------------------------
		// Deserialization

		private static object DeserializeItem(Context context, TextReader reader, Type type)
		{
			// Typed entry point, and the order of the branches matters. Enums come first because
			// they are value types that are not primitive. Then primitives and decimal go to
			// DeserializeValue, and later branches handle string, object, DateTime, arrays, IList,
			// IDictionary, Nullable<T> and finally any class or struct.
			SkipWhitespace(context, reader);

			if(type.IsEnum)
			{
				// Enums travel as their underlying number, which is how SerializeItem writes them,
				// so the token is parsed as that integer type and converted back. A value of 2 for
				// an int-based enum gives the member whose value is 2, whether or not one is
				// declared.
				var underType = Enum.GetUnderlyingType(type);
				var value = DeserializeValue(context, reader, underType);
				return Enum.ToObject(type, value);
			}
			else if(type.IsValueType && (type.IsPrimitive || (type == typeof(decimal) && reader.Peek() != '{')))
			{
				// decimal is not a primitive type. It is read as a bare number unless the next
				// character is '{', in which case it falls through to DeserializeObject; that is
				// the form SerializeItem produces for a boxed decimal, which goes to
				// SerializeObject.
				return DeserializeValue(context, reader, type);
			}

			var typeInfo = type.TypeHandle;

			if(typeInfo.Equals(stringTypeHandle))
			{
				return DeserializeText(context, reader);
			}
			else if(typeInfo.Equals(objectTypeHandle))
			{
				// A target of object lets the JSON decide: the untyped overload gives a JsonArray,
				// JsonObject, bool, string, null or number depending on the first character.
				return DeserializeItem(context, reader); // deserializing unknown item
			}
			else if(typeInfo.Equals(dateTimeTypeHandle))
			{
				// DateTime shares DeserializeValue with the numbers. The quoted text that
				// SerializeValue writes is read in text mode up to the closing quote and then
				// handed to TryParseDateTime.
				return DeserializeValue(context, reader, type);
			}
			else if(type.IsArray)
			{
				var elementType = type.GetElementType();
				// Arrays are read into a temporary list first, because their length is not known
				// until ']' is reached.
				return DeserializeArray(context, reader, elementType);
			}
			else if(listType.IsAssignableFrom(type))
			{
				// IList is tested before IDictionary and before the class fallback, so a type that
				// implements IList is filled through Add rather than field by field.
				return DeserializeList(context, reader, type, null);
			}
			else if(dictionaryType.IsAssignableFrom(type))
			{
				return DeserializeDictionary(context, reader, type, null);
			}
			else if(type.IsGenericType && type.GetGenericTypeDefinition().TypeHandle.Equals(nullableTypeHandle))
			{
				// Nullable<T> is neither primitive nor enum, so it arrives here: 'null' gives
				// null, and anything else is read as T.
				return DeserializeNullable(context, reader, type);
			}
			else if(type.IsClass || type.IsValueType)
			{
				// Any remaining class or struct is read field by field through the mapper; a
				// struct comes back boxed.
				return DeserializeObject(context, reader, type, null);
			}

			// Interfaces and other types that are neither class nor value type end up here;
			// generic interfaces such as IList<T> do not implement the non-generic IList and so
			// also land here.
			throw new SerializationException("Type is unsupported for deserialization: " + type.FullName);
		}

		/// <summary>
		/// Fills an existing instance instead of creating one: lists and dictionaries are cleared
		/// and refilled, and other objects keep any field the JSON does not mention. It is used by
		/// the overloads that take obj and by DeserializeObject for nested fields that already hold
		/// an object.
		/// </summary>
		private static void DeserializeItem(Context context, TextReader reader, object obj)
		{
			SkipWhitespace(context, reader);
			
			var type = obj.GetType();
			
			// Strings, DateTime, primitives, enums, Nullable<T> and arrays have no mutable
			// contents to fill in place, so they are rejected before the type branches below.
			if(!CanDeserializeExistingInstanceOfType(type))
			{
				throw new SerializationException("Type is unsupported for this type of deserialization: " + type.FullName);
			}
			
			if(type.IsArray)
			{
				throw new SerializationException("Arrays are unsupported for this type of deserialization since they are fixed sized.");
			}
			else if(listType.IsAssignableFrom(type))
			{
				var list = obj as IList;
				
				// The list path below calls Clear and Add, so a read-only or fixed-size collection
				// is refused up front instead of failing partway through.
				if(list.IsReadOnly)
				{
					throw new SerializationException("Read-only lists are not suppored for this type of deserialization.");
				}
				if(list.IsFixedSize)
				{
					throw new SerializationException("Fixed-size lists are not suppored for this type of deserialization.");
				}
				
				DeserializeList(context, reader, type, list);
			}
			else if(dictionaryType.IsAssignableFrom(type))
			{
				var dictionary = obj as IDictionary;
				
				if(dictionary.IsReadOnly)
				{
					throw new SerializationException("Read-only dictionaries are not suppored for this type of deserialization.");
				}
				if(dictionary.IsFixedSize)
				{
					throw new SerializationException("Fixed-size dictionaries are not suppored for this type of deserialization.");
				}
				
				DeserializeDictionary(context, reader, type, dictionary);
			}
			else
			{
				// Any other type, structs included, goes to DeserializeObject with obj as the
				// target. For a boxed struct the changes land in that box, which is why
				// DeserializeObject writes value-type fields back after filling them.
				DeserializeObject(context, reader, type, obj);
			}
		}

		/// <summary>
		/// Untyped parse, where the first non-space character picks the reader: '[' gives a
		/// JsonArray, '{' a JsonObject, 'f' or 't' a bool, '"' a string, 'n' null, and anything
		/// else goes to DeserializeValue with no target type. A quoted date therefore stays a
		/// string here; only an unquoted token can become a DateTime.
		/// </summary>
		private static object DeserializeItem(Context context, TextReader reader)
		{
			SkipWhitespace(context, reader);
		
			//--------------------------------------------------------------
			// Peek
			
			int pos = reader.Peek();
			// Peek returns -1 at end of input. Running out before any value is an error, not a
			// null result.
			if(pos == -1)
			{
				throw new SerializationException("End of stream.");
			}
		
			char ch = (char)pos;
			
			if(ch == '[')
			{
				return DeserializeArray(context, reader);
			}
			else if(ch == '{')
			{
				return DeserializeDictionary(context, reader, typeof(JsonObject), null);
			}
			else if(ch == 'f' || ch == 't')
			{
				return DeserializeValue(context, reader, typeof(bool));
			}
			else if(ch == '"')
			{
				return DeserializeText(context, reader);
			}
			else if(ch == 'n')
			{
				return DeserializeNull(reader);
			}
			else
			{
				return DeserializeValue(context, reader, null);
			}
		}

		/// <summary>
		/// Reads one scalar token into context.valueChars and converts it. A leading quote switches
		/// on text mode: the quote is consumed, and whitespace and ':' become part of the token. In
		/// either mode a ',', ']' or '}' ends the token without being consumed, so the caller's
		/// loop still sees the separator.
		/// </summary>
		private static object DeserializeValue(Context context, TextReader reader, Type valueType)
		{
			var read = reader.Peek();
			bool textMode = false;
			if(read == '"')
			{
				textMode = true;
				reader.Read();
			}
			
			var chs = context.valueChars;
			int pos = 0;
			while((read = reader.Peek()) != -1)
			{
				if(pos == chs.Length)
				{
					throw new SerializationException("Invalid JSON-encoded value, longer than 20 characters!");
				}
				
				var ch = (char)read;
				if(ch == ',' || ch == ']' || ch == '}')
				{
					break;
				}
				else if((!textMode && ch == ':') || (pos > 0 && !textMode && Char.IsWhiteSpace(ch)))
				{
					// Outside quotes, ':' ends a dictionary key, and whitespace ends the token
					// once at least one character has been stored.
					break;
				}
				else if(ch == '"')
				{
					// In text mode the closing quote is consumed, so the caller resumes after the
					// string; outside text mode a quote is left in the reader.
					if(textMode)
					{
						reader.Read();
					}
					break; // treating a quote as end of the value
				}
				else
				{
					// Inside quotes every character is kept, so a quoted "a b" yields the token a
					// b; outside quotes only non-whitespace characters are stored and consumed.
					if(textMode || !Char.IsWhiteSpace(ch))
					{
						chs[pos] = ch;
						reader.Read();
						pos++;
					}
				}
			}

			if(valueType != null)
			{
				// The target's TypeCode picks the parser. The integer types use TryParse's default
				// style with the current culture, while float, double and decimal use
				// NumberStyles.Float with the invariant culture, so 1.5 parses the same on every
				// machine.
				TypeCode typeCode = Type.GetTypeCode(valueType);
				
				switch(typeCode)
				{
				case TypeCode.Boolean:
					{
						// Booleans are recognised by length and first letter only: 5 characters
						// starting with f, or the single digit 0, give false; 4 characters
						// starting with t, or the digit 1, give true. So both false and 0 read as
						// false.
						if((pos == 5 && chs[0] == 'f') || (pos == 1 && chs[0] == '0'))
						{
							return false;
						}
						else if((pos == 4 && chs[0] == 't') || (pos == 1 && chs[0] == '1'))
						{
							return true;
						}
						else
						{
							var text = new String(chs, 0, pos);
							throw new SerializationException("Attempted to read a bool, but found something else: " + text);
						}
					}

				case TypeCode.Byte:
					{
						var text = new String(chs, 0, pos);
						byte num;
						// TryParse fails on overflow as well as on bad text, so 300 for a byte
						// throws here instead of wrapping around.
						if(Byte.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an int8, but found something else: " + text);
						}
					}

				case TypeCode.SByte:
					{
						var text = new String(chs, 0, pos);
						sbyte num;
						if(SByte.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an int8, but found something else: " + text);
						}
					}

				case TypeCode.Int16:
					{
						var text = new String(chs, 0, pos);
						short num;
						if(Int16.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an int16, but found something else: " + text);
						}
					}

				case TypeCode.UInt16:
					{
						var text = new String(chs, 0, pos);
						ushort num;
						if(UInt16.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an uint16, but found something else: " + text);
						}
					}

				case TypeCode.Int32:
					{
						var text = new String(chs, 0, pos);
						int num;
						if(Int32.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an int32, but found something else: " + text);
						}
					}
					
				case TypeCode.UInt32:
					{
						var text = new String(chs, 0, pos);
						uint num;
						if(UInt32.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an uint32, but found something else: " + text);
						}
					}
					
				case TypeCode.Int64:
					{
						var text = new String(chs, 0, pos);
						long num;
						if(Int64.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an int64, but found something else: " + text);
						}
					}

				case TypeCode.UInt64:
					{
						var text = new String(chs, 0, pos);
						ulong num;
						if(UInt64.TryParse(text, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read an uint64, but found something else: " + text);
						}
					}

				case TypeCode.Single:
					{
						var text = new String(chs, 0, pos);
						float num;
						if(Single.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read a float, but found something else: " + text);
						}
					}

				case TypeCode.Double:
					{
						var text = new String(chs, 0, pos);
						double num;
						if(Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read a double, but found something else: " + text);
						}
					}

				case TypeCode.Decimal:
					{
						var text = new String(chs, 0, pos);
						decimal num;
						if(Decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
						{
							return num;
						}
						else
						{
							throw new SerializationException("Attempted to read a decimal, but found something else: " + text);
						}
					}

				case TypeCode.DateTime:
					{
						var text = new String(chs, 0, pos);
						DateTime date;
						if(TryParseDateTime(text, out date))
						{
							// The parsed date is returned in local time; SerializeValue converts
							// it back to UTC when writing.
							return date.ToLocalTime();
						}
						else
						{
							throw new SerializationException("Attempted to read a DateTime, but found something else: " + text);
						}
					}
				
				default:
					// Char is primitive, so a char target also reaches this switch and lands here,
					// as does any code without a parser above.
					throw new SerializationException("Unsupported value typecode: " + typeCode.ToString());
				}
			}
			else
			{
				// Can't distinguish between numbers implicitly
				var text = new String(chs, 0, pos);

				// With no target type the token's shape decides. Without a '.', Int32 is tried,
				// then Int64; then double and finally a date. For example 42 gives an int,
				// 3000000000 a long, 1e3 a double 1000 (both integer parses fail), 1.5 goes
				// straight to double, and a token nothing accepts gives null.
				if(text.IndexOf('.') == -1)
				{
					int num32;
					if(Int32.TryParse(text, out num32))
					{
						return num32;
					}
					long num64;
					if(Int64.TryParse(text, out num64))
					{
						return num64;
					}
				}
				double num;
				if(Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
				{
					return num;
				}
				
				DateTime date;
				if(TryParseDateTime(text, out date))
				{
					return date.ToLocalTime();
				}

				return (string)null;
			}
		}

		/// <summary>
		/// Expects DeserializeItem to have skipped whitespace already. Only a leading 'n' means
		/// null; any other value is parsed as the underlying type and returned boxed as that type.
		/// </summary>
		private static object DeserializeNullable(Context context, TextReader reader, Type nullableType)
		{
			var peek = reader.Peek();
			var type = Nullable.GetUnderlyingType(nullableType);
			
			if(peek == 'n')
			{
				return DeserializeNull(reader);
			}
			else
			{
				return DeserializeItem(context, reader, type);
			}
		}

		/// <summary>
		/// Reads a quoted string and decodes its backslash escapes; the literal null is also
		/// accepted and returns null. No whitespace is skipped here, so the reader must already be
		/// at the opening quote.
		/// </summary>
		private static string DeserializeText(Context context, TextReader reader)
		{
			//--------------------------------------------------------------
			// Parse Start Label (any whitespace skipped)

			int first = reader.Peek();
		
			if(first != '"')
			{
				if(first == 'n')
				{
					return (string)DeserializeNull(reader);
				}
				else
				{
					throw new SerializationException("End of stream or failed to deserialize a string.");
				}
			}

			reader.Read();

			bool isEscaped = false;

			//--------------------------------------------------------------
			// Parse Value

			int pos;
			var sb = context.sb;
			sb.Length = 0;
			
			// Reads up to the closing quote. If the input ends first, the text read so far is
			// returned without an error.
			while((pos = reader.Read()) != -1)
			{
				var ch = (char)pos;
				
				if(!isEscaped)
				{
					if(ch == '\\')
					{
						isEscaped = true;
					}
					else if(ch == '"')
					{
						break;
					}
					else
					{
						sb.Append(ch);
					}
				}
				else
				{	
					if(ch == 'n') sb.Append('\n');
					else if(ch == 'r') sb.Append('\r');
					else if(ch == 't') sb.Append('\t');
					else if(ch == 'f') sb.Append('\f');
					else if(ch == 'b') sb.Append('\b');
					else if(ch == '0') sb.Append('\0');
					else if(ch == 'u')
					{
						var chs = new char[4];
						for(int i = 0; i < 4; i++)
						{
							int hex = reader.Read();
							if(hex == -1)
							{
								break;
							}
							chs[i] = (char)hex;
						}
						
						sb.Append((char)Convert.ToInt32(new String(chs), 16));
					}
					else
					{
						sb.Append(ch);
					}
					
					isEscaped = false;
				}
			}
			
			return sb.ToString();
		}
		
		/// <summary>
		/// Reads '[' … ']' into an array of elementType. Items are gathered in a
		/// List&lt;object&gt;, because the length is not known until the closing bracket, and are
		/// then copied into an array made by Array.CreateInstance.
		/// </summary>
		private static Array DeserializeArray(Context context, TextReader reader, Type elementType)
		{
			//--------------------------------------------------------------
			// Parse Start Label (any whitespace skipped)

			int pos;
			char ch;
			pos = reader.Peek();

			if(pos != '[')
			{
				if(pos == 'n')
				{
					// 'null' gives a null array: DeserializeNull returns null and the as-cast
					// keeps it null.
					return DeserializeNull(reader) as Array;
				}
				else
				{
					throw new SerializationException("End of stream or failed to deserialize an array.");
				}
			}

			reader.Read();

			var list = new List<object>(1024);

			//--------------------------------------------------------------
			// Parse Values
			
			int itemNum = 0;

			while((pos = reader.Peek()) != -1)
			{
				ch = (char)pos;
			
				if(ch == ']')
				{
					reader.Read();
					break;
				}
				else if(Char.IsWhiteSpace(ch))
				{
					reader.Read();
					continue;
				}
				
				// The first item needs no separator, and each later one must start with ',', which
				// is consumed before the item is read. [1, 2] reads 1, skips the space, consumes
				// ',' and reads 2, while [1 2] throws on '2'.
				if(itemNum == 0 || ch == ',')
				{
					if(itemNum > 0) reader.Read();
					
					var item = DeserializeItem(context, reader, elementType);
					list.Add(item);
				}
				else
				{
					throw new SerializationException("Expected a separator in-between array items. Found: " + ch);
				}
				
				itemNum++;
			}
		
			// An empty [] produces a zero-length array, not null.
			var array = Array.CreateInstance(elementType, list.Count);
			for(int i = 0; i < list.Count; i++)
			{
				array.SetValue(list[i], i);
			}
			return array;
		}
		
		/// <summary>
		/// Untyped variant, used for '[' when no target type is known. It follows the same
		/// separator rules, reads each item through DeserializeItem with typeof(object), which
		/// defers to the untyped parser, and wraps the collected list in a JsonArray.
		/// </summary>
		private static JsonArray DeserializeArray(Context context, TextReader reader)
		{
			//--------------------------------------------------------------
			// Parse Start Label (any whitespace skipped)

			int pos;
			char ch;
			pos = reader.Peek();

			if(pos != '[')
			{
				if(pos == 'n')
				{
					return DeserializeNull(reader) as JsonArray;
				}
				else
				{
					throw new SerializationException("End of stream or failed to deserialize an array.");
				}
			}

			reader.Read();
			
			var type = typeof(object);

			var list = new List<object>(1024);

			//--------------------------------------------------------------
			// Parse Values
			
			int itemNum = 0;

			while((pos = reader.Peek()) != -1)
			{
				ch = (char)pos;
			
				if(ch == ']')
				{
					reader.Read();
					break;
				}
				else if(Char.IsWhiteSpace(ch))
				{
					reader.Read();
					continue;
				}
				
				if(itemNum == 0 || ch == ',')
				{
					if(itemNum > 0) reader.Read();

					var item = DeserializeItem(context, reader, type);
					list.Add(item);
				}
				else
				{
					throw new SerializationException("Expected a separator in-between array items. Found: " + ch);
				}
				
				itemNum++;
			}
		
			return new JsonArray(list);
		}

		/// <summary>
		/// Reads a JSON array into an IList. An existingList is cleared first, so its old items are
		/// dropped even when the JSON is []. Otherwise type is created with
		/// Activator.CreateInstance(type, true), which also accepts a non-public parameterless
		/// constructor; a type without one makes that call throw.
		/// </summary>
		private static IList DeserializeList(Context context, TextReader reader, Type type, IList existingList)
		{
			var peek = reader.Peek();

			if(peek != '[')
			{
				if(peek == 'n')
				{
					return DeserializeNull(reader) as IList;
				}
				else
				{
					throw new SerializationException("End of stream or failed to deserialize a list.");
				}
			}
		
			reader.Read();

			IList list;
			if(existingList != null)
			{
				list = existingList;
				list.Clear();
			}
			else
			{
				list = Activator.CreateInstance(type, true) as IList;
			}
			
			// The element type comes from ReflectionHelper. When it gives none, items are parsed
			// as object, that is, untyped.
			var elementType = ReflectionHelper.GetListElementType(type);
			if(elementType == null)
			{
				elementType = typeof(object);
			}
			
			int itemNum = 0;

			while(true)
			{
				var pos = reader.Peek();
				// As in the other container loops, end of input stops the loop and the items
				// already read are kept; a missing ']' does not throw.
				if(pos == -1)
				{
					break;
				}
			
				char ch = (char)pos;
			
				if(ch == ']')
				{
					reader.Read();
					break;
				}
				else if(Char.IsWhiteSpace(ch))
				{
					reader.Read();
					continue;
				}
				
				if(itemNum == 0 || ch == ',')
				{
					if(itemNum > 0) reader.Read();
					
					var item = elementType != null ? DeserializeItem(context, reader, elementType) : DeserializeItem(context, reader);
					list.Add(item);
				}
				else
				{
					throw new SerializationException("Expected a separator in-between list items. Found: " + (char)ch);
				}
				
				itemNum++;
			}
			
			// OnAfterDeserialize runs once, after every item has been added.
			var callbacks = list as ISerializationCallbacks;
			if(callbacks != null)
			{
				callbacks.OnAfterDeserialize();
			}
		
			return list;
		}

		/// <summary>
		/// Reads '{' … '}' into an IDictionary. existingDictionary is reused and cleared when
		/// given; otherwise type is created through a parameterless constructor, public or not. Key
		/// and value types come from ReflectionHelper, or are both object when it reports none.
		/// </summary>
		private static IDictionary DeserializeDictionary(Context context, TextReader reader, Type type, IDictionary existingDictionary)
		{
			var peek = reader.Peek();

			if(peek != '{')
			{
				if(peek == 'n')
				{
					return DeserializeNull(reader) as IDictionary;
				}
				else
				{
					throw new SerializationException("End of stream or failed to deserialize a dictionary.");
				}
			}
		
			reader.Read();

			//--------------------------------------------------------------
			// Instance

			IDictionary dictionary = null;
			
			if(existingDictionary != null)
			{
				dictionary = existingDictionary;
				dictionary.Clear();
			}
			else
			{
				dictionary = Activator.CreateInstance(type, true) as IDictionary;
			}

			//--------------------------------------------------------------
			// Parse Value

			var isTextElement = false;

			Type keyElementType, valueElementType;
			if(!ReflectionHelper.GetDictionaryKeyValueType(type, out keyElementType, out valueElementType))
			{
				keyElementType = typeof(object);
				valueElementType = typeof(object);
			}
			
			// String keys are read directly as quoted text. Other key types go through
			// DeserializeItem, so the key "5" in an int-keyed dictionary is read by
			// DeserializeValue in text mode and parsed to 5; this matches SerializeDictionary,
			// which writes every key as a quoted ToString().
			isTextElement = keyElementType.TypeHandle.Equals(stringTypeHandle);

			int itemNum = 0;
			int pos;

			while((pos = reader.Peek()) != -1)
			{
				char ch = (char)pos;
			
				if(ch == '}')
				{
					reader.Read();
					break;
				}
				else if(Char.IsWhiteSpace(ch))
				{
					reader.Read();
					continue;
				}
				
				if(itemNum == 0 || ch == ',')
				{
					if(itemNum > 0)
					{
						reader.Read();
						SkipWhitespace(context, reader);
					}

					if(isTextElement)
					{
						string key = DeserializeText(context, reader);
						
						SkipWhitespace(context, reader);
						
						// Read() consumes the ':' itself; any other character, or end of input,
						// aborts the dictionary.
						if(reader.Read() != ':')
						{
							throw new SerializationException("End of stream or failed to deserialize a dictionary.");
						}
						
						var value = valueElementType != null ? DeserializeItem(context, reader, valueElementType) : DeserializeItem(context, reader);
						// Entries go in through Add, not the indexer, so a repeated key reaches
						// Add, and for Dictionary<,> and Hashtable that throws an
						// ArgumentException.
						dictionary.Add(key, value);
					}
					else
					{
						//@NOTE: single value key type is treated the same as any other
						var key = keyElementType != null ? DeserializeItem(context, reader, keyElementType) : DeserializeItem(context, reader);
						
						SkipWhitespace(context, reader);
						
						if(reader.Read() != ':')
						{
							throw new SerializationException("End of stream or failed to deserialize a dictionary.");
						}
						
						var value = valueElementType != null ? DeserializeItem(context, reader, valueElementType) : DeserializeItem(context, reader);
						dictionary.Add(key, value);
					}
				}
				else
				{
					throw new SerializationException("Expected a separator in-between dictionary items. Found: " + (char)ch);
				}
				
				itemNum++;
			}
			
			var callbacks = dictionary as ISerializationCallbacks;
			if(callbacks != null)
			{
				callbacks.OnAfterDeserialize();
			}
		
			return dictionary;
		}

		/// <summary>
		/// Reads '{' … '}' into the fields of type. A new instance comes from
		/// FormatterServices.GetUninitializedObject, so no constructor or field initializer runs
		/// and fields missing from the JSON stay zero or null. With existingObj, those fields keep
		/// their current values instead.
		/// </summary>
		private static object DeserializeObject(Context context, TextReader reader, Type type, object existingObj)
		{
			var peek = reader.Peek();

			if(peek != '{')
			{
				if(peek == 'n')
				{
					return DeserializeNull(reader);
				}
				else
				{
					throw new SerializationException("End of stream or failed to deserialize an object.");
				}
			}

			reader.Read();

			//--------------------------------------------------------------
			// Type Mapper

			var mapper = context.mapper.GetTypeMapper(type);
			
			//--------------------------------------------------------------
			// Instance

			object obj = null;
			
			if(existingObj != null)
			{
				obj = existingObj;
			}
			else
			{
				obj = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
			}

			//--------------------------------------------------------------
			// Parse Key & Value
			
			int itemNum = 0;
			int pos;

			while((pos = reader.Peek()) != -1)
			{
				char ch = (char)pos;
			
				if(ch == '}')
				{
					reader.Read();
					break;
				}
				else if(Char.IsWhiteSpace(ch))
				{
					reader.Read();
					continue;
				}
				
				if(itemNum == 0 || ch == ',')
				{
					if(itemNum > 0)
					{
						reader.Read();
						SkipWhitespace(context, reader);
					}

					string key = DeserializeText(context, reader);
					
					SkipWhitespace(context, reader);
					
					if(reader.Read() != ':')
					{
						throw new SerializationException("End of stream or failed to deserialize an object.");
					}

					//--------------------------------------------------------------
					// Type Mapper
					
					var field = mapper.GetField(key);
					if(field != null
						&& field.AllowDeserialize
						)
					{
						object existingFieldObj = null;
						Type fieldType = field.FieldType;
						// When the field's type can be filled in place and the field already holds
						// an object, the JSON is merged into that object instead of replacing it:
						// a List<int> field holding [7] that reads [1,2] keeps the same list
						// instance, now holding 1 and 2. A JSON null here is consumed and leaves
						// the field's object unchanged.
						if(CanDeserializeExistingInstanceOfType(fieldType))
						{
							existingFieldObj = field.GetValue(obj);
						}
						
						if(existingFieldObj != null)
						{
							DeserializeItem(context, reader, existingFieldObj);

							// Write back to field if value type
							if(fieldType.IsValueType)
							{
								// GetValue returned a boxed copy of the struct, so the changes
								// made by DeserializeItem exist only in that box until it is
								// stored back.
								field.SetValue(obj, existingFieldObj);
							}
						}
						else
						{
							// Otherwise a new value is built from the field's declared type and
							// assigned, even when that value is null.
							var value = DeserializeItem(context, reader, fieldType);
							field.SetValue(obj, value);
						}
					}
					else
					{	
						DeserializeItem(context, reader); // need to step over in case it's an object or an array! can't just use SkipWhitespace or ReadTo!
					}
				}
				else
				{
					throw new SerializationException("Expected a separator in-between object items. Found: " + (char)ch);
				}
				
				itemNum++;
			}

			// OnAfterDeserialize runs after every key has been handled, on either the new or the
			// existing instance; for a struct it runs on the box that is returned.
			var callbacks = obj as ISerializationCallbacks;
			if(callbacks != null)
			{
				callbacks.OnAfterDeserialize();
			}
		
			return obj;
		}

		/// <summary>
		/// Consumes exactly the four letters of null and returns null; a truncated or misspelled
		/// literal such as nul or nill throws. Callers check only the leading 'n' before calling.
		/// </summary>
		private static object DeserializeNull(TextReader reader)
		{
			if(reader.Read() != 'n') throw new SerializationException("End of stream or faulty JSON.");
			if(reader.Read() != 'u') throw new SerializationException("End of stream or faulty JSON.");
			if(reader.Read() != 'l') throw new SerializationException("End of stream or faulty JSON.");
			if(reader.Read() != 'l') throw new SerializationException("End of stream or faulty JSON.");

			return null;
		}

		//--------------------------------------------------------------------------

		private static void SkipWhitespace(Context context, TextReader reader)
		{
			// Optimized mode turns this off entirely, so input must then have no whitespace at the
			// points this would skip: {"a" :1} throws, because the space before ':' is not stepped
			// over.
			if(context.optimized)
			{
				return;
			}
			
			int pos;
			
			while((pos = reader.Peek()) != -1 && Char.IsWhiteSpace((char)pos))
			{
				reader.Read();
			}
		}
		
		// to deal with the funky date format different browsers use
		private static bool TryParseDateTime(string dateTimeString, out DateTime result)
		{
			bool success = false;
			// Three attempts in order: the exact JsonDateFormat layout, then a bare unsigned
			// number taken as milliseconds after UnixStartDate, then a general parse with the
			// invariant culture. AssumeUniversal makes input with no zone information count as
			// UTC.
			if (DateTime.TryParseExact(dateTimeString, Json.JsonDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out result))
			{
				success = true;
			}
			else
			{
				ulong ticks = 0;
				if (ulong.TryParse(dateTimeString, out ticks))
				{
					// Zero maps to DateTime.MinValue rather than the epoch, while 1 gives the
					// epoch plus one millisecond.
					if (ticks > 0)
					{
						result = Json.UnixStartDate.AddMilliseconds(ticks);
					}
					else
					{
						result = DateTime.MinValue;
					}
					success = true;
				}
				else if (DateTime.TryParse(dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out result))
				{
					success = true;
				}
				else
				{
					result = DateTime.MinValue;
					success = false;
				}
			}
			
			return success;
		}
		
		/// <summary>
		/// Decides whether JSON can be merged into an existing value of this type instead of
		/// replacing it. Primitives, enums, string, DateTime, Nullable&lt;T&gt; and fixed-length
		/// arrays are excluded; every other type counts as fillable.
		/// </summary>
		private static bool CanDeserializeExistingInstanceOfType(Type type)
		{
			bool support = true;
			
			if(type.IsPrimitive || type.IsEnum || type.IsArray)
			{
				support = false;
			}
			else if(type.TypeHandle.Equals(stringTypeHandle) || type.TypeHandle.Equals(dateTimeTypeHandle))
			{
				support = false;
			}
			else if(type.IsGenericType && type.GetGenericTypeDefinition().TypeHandle.Equals(nullableTypeHandle))
			{
				support = false;
			}
			
			return support;
		}

		//--------------------------------------------------------------------------
		// Serailziation
		
		private static void SerializeItem(TextWriter writer, IObjectMapper mapper, object obj, Type type, bool optimized, int level)
		{
			//--------------------------------------------------------------
			// Value Types & String Types

			if(obj != null)
			{
				// type comes from the caller: it is the value's GetType() for lists, dictionaries,
				// fields and the top level, and the declared element type for arrays. Enums are
				// written as their underlying number, so an int-based member with value 2 becomes
				// 2.
				if(type.IsEnum)
				{
					var underType = Enum.GetUnderlyingType(type);
					var value = Convert.ChangeType(obj, underType);
					SerializeValue(writer, value, underType);
				}
				else if(type.IsValueType && type.IsPrimitive)
				{
					SerializeValue(writer, obj, type);
				}
				else if(obj is string)
				{
					// string and DateTime are tested on the value itself, not on type.
					SerializeText(writer, obj as string);
				}
				else if(obj is DateTime)
				{
					SerializeValue(writer, obj, type);
				}
				else
				{
					if(type.IsArray)
					{
						var elementType = type.GetElementType();
						SerializeArray(writer, mapper, obj as Array, elementType, optimized, level);
					}
					else if(dictionaryType.IsAssignableFrom(type)) // inner implements
					{
						// Here IDictionary is checked before IList, the reverse of the order in
						// DeserializeItem, so a type implementing both is written as a JSON
						// object.
						SerializeDictionary(writer, mapper, obj as IDictionary, optimized, level);
					}
					else if(listType.IsAssignableFrom(type)) // inner implements
					{
						SerializeList(writer, mapper, obj as IList, optimized, level);
					}
					else if(type.IsGenericType && type.GetGenericTypeDefinition().TypeHandle.Equals(nullableTypeHandle))
					{
						SerializeNullable(writer, obj, type);
					}
					else if(type.IsClass || type.IsValueType)
					{
						// Any other class or struct, including decimal because it is not
						// primitive, is written field by field through SerializeObject.
						SerializeObject(writer, mapper, obj, type, optimized, level);
					}
					else
					{		
						throw new SerializationException("Type is unsupported for serialization: " + type.FullName);
					}
				}
			}
			else
			{
				// A null value writes the literal null, whatever its declared type.
				writer.Write("null");
			}
		}

		//--------------------------------------------------------------------------

		private static void SerializeValue(TextWriter writer, object value, Type type)
		{
			// Writes one scalar with no surrounding whitespace. bool is spelled out in lowercase
			// because bool.ToString gives True and False. float and double use the round-trip R
			// format with the invariant culture, so 0.1f is written as 0.1 and reads back as the
			// same float.
			if(value is bool)
			{
				writer.Write((bool)value == true ? "true" : "false");
			}
			else if(value is float)
			{
				writer.Write(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if(value is double)
			{
				writer.Write(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if(value is decimal)
			{
				writer.Write(((decimal)value).ToString("G", CultureInfo.InvariantCulture));
			}
			else if(value is DateTime)
			{
				// Dates are converted to UTC before formatting, so the literal Z in JsonDateFormat
				// holds; Local and Unspecified kinds are shifted by the machine's offset, and fff
				// drops anything below a millisecond.
				var dateTime = ((DateTime)value).ToUniversalTime();
				writer.Write('"');
				writer.Write(dateTime.ToString(Json.JsonDateFormat, CultureInfo.InvariantCulture));
				writer.Write('"');
			}
			else // rest
			{
				// Remaining primitives, such as the integer types and char, are written with
				// ToString() and no quotes.
				writer.Write(value.ToString());
			}
		}

		private static void SerializeNullable(TextWriter writer, object value, Type nullableType)
		{
			// Formats value as the underlying type of nullableType through SerializeValue.
			var type = Nullable.GetUnderlyingType(nullableType);
			SerializeValue(writer, value, type);
		}

		private static void SerializeText(TextWriter writer, string text)
		{
			writer.Write('\"');
			
			for(int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				
				if(ch == '"' || ch == '\\')
				{
					writer.Write('\\');
					writer.Write(ch);
				}
				else if(ch == '\n')
				{
					writer.Write('\\');
					writer.Write('n');
				}
				else if(ch == '\r')
				{
					writer.Write('\\');
					writer.Write('r');
				}
				else if(ch == '\t')
				{
					writer.Write('\\');
					writer.Write('t');
				}
				else if(ch == '\f')
				{
					writer.Write('\\');
					writer.Write('f');
				}
				else if(ch == '\b')
				{
					writer.Write('\\');
					writer.Write('b');
				}
				else if(ch == '\0')
				{
					writer.Write('\\');
					writer.Write('0');
				}
				else
				{
					int code = ch;
					
					if(code >= 32 && code <= 126)
					{
						writer.Write(ch);
					}
					else
					{
						writer.Write('\\');
						writer.Write('u');
						writer.Write(code.ToString("x4"));
					}
				}
			}
			
			writer.Write('\"');
		}

		/// <summary>
		/// Writes an array, using the declared elementType for every item. Unless optimized, each
		/// item starts on a new line one tab deeper than level, and the closing bracket returns to
		/// level, so {1,2} at level 0 becomes [\n\t1,\n\t2\n]. An empty array stays [] on one line.
		/// </summary>
		private static void SerializeArray(TextWriter writer, IObjectMapper mapper, Array array, Type elementType, bool optimized, int level)
		{
			writer.Write('[');

			int count = array.Length;
			if(count > 0)
			{
				if(!optimized)
				{
					SerializeNewLine(writer, level + 1);
				}
				
				for(int i = 0; i < count; i++)
				{
					if(i > 0)
					{
						// The comma goes before every item except the first, so there is never a
						// trailing comma.
						writer.Write(',');
						
						if(!optimized)
						{
							SerializeNewLine(writer, level + 1);
						}
					}
					
					var item = array.GetValue(i);
					SerializeItem(writer, mapper, item, elementType, optimized, level + 1);
				}

				if(!optimized)
				{
					SerializeNewLine(writer, level);
				}
			}
			
			writer.Write(']');
		}

		/// <summary>
		/// Calls OnBeforeSerialize first when the list implements ISerializationCallbacks, then
		/// writes the items as SerializeArray does, except that each item is dispatched on its own
		/// runtime type. A list of object can therefore mix numbers, strings and objects, and null
		/// items are written as null.
		/// </summary>
		private static void SerializeList(TextWriter writer, IObjectMapper mapper, IList list, bool optimized, int level)
		{
			var callbacks = list as ISerializationCallbacks;
			if(callbacks != null)
			{
				callbacks.OnBeforeSerialize();
			}
		
			writer.Write('[');

			int count = list.Count;
			if(count > 0)
			{
				if(!optimized)
				{
					SerializeNewLine(writer, level + 1);
				}
			
				for(int i = 0; i < count; i++)
				{
					if(i > 0)
					{
						writer.Write(',');
						
						if(!optimized)
						{
							SerializeNewLine(writer, level + 1);
						}
					}
					
					var item = list[i];
					var type = item != null ? item.GetType() : null;
					
					SerializeItem(writer, mapper, item, type, optimized, level + 1);
				}

				if(!optimized)
				{
					SerializeNewLine(writer, level);
				}
			}
			
			writer.Write(']');
		}

		/// <summary>
		/// Writes an IDictionary as a JSON object after any OnBeforeSerialize call. Each key is
		/// written as a quoted string, using ToString() for keys that are not strings, so an int
		/// key 5 becomes "5", which DeserializeDictionary parses back to the key type. Entries
		/// follow the dictionary's enumeration order, and pretty printing adds a space after each
		/// colon.
		/// </summary>
		private static void SerializeDictionary(TextWriter writer, IObjectMapper mapper, IDictionary dictionary, bool optimized, int level)
		{
			var callbacks = dictionary as ISerializationCallbacks;
			if(callbacks != null)
			{
				callbacks.OnBeforeSerialize();
			}
		
			writer.Write('{');

			if(dictionary.Count > 0)
			{
				if(!optimized)
				{
					SerializeNewLine(writer, level + 1);
				}
			
				int count = 0;
				foreach(DictionaryEntry entry in dictionary)
				{
					if(count > 0)
					{
						writer.Write(',');
						
						if(!optimized)
						{
							SerializeNewLine(writer, level + 1);
						}
					}
					
					var keyObj = entry.Key;
					var key = keyObj as string;
					if(key == null)
					{
						key = keyObj.ToString();
					}
					
					var value = entry.Value;
					var type = value != null ? value.GetType() : null;

					SerializeText(writer, key);
					writer.Write(':');
					
					if(!optimized)
					{
						writer.Write(' ');
					}
					
					SerializeItem(writer, mapper, value, type, optimized, level + 1);

					count++;
				}
				
				if(!optimized)
				{
					SerializeNewLine(writer, level);
				}
			}
			
			writer.Write('}');
		}

		/// <summary>
		/// Writes the fields the type mapper reports, in its order, skipping each one for which
		/// ShouldSerialize returns false. count tracks only the fields actually written, so commas
		/// fall between written fields alone. If every field is skipped, the braces keep only the
		/// pretty-print breaks: {\n\t\n} at level 0 when not optimized.
		/// </summary>
		private static void SerializeObject(TextWriter writer, IObjectMapper mapper, object obj, Type type, bool optimized, int level)
		{
			var callbacks = obj as ISerializationCallbacks;
			if(callbacks != null)
			{
				callbacks.OnBeforeSerialize();
			}
		
			var typeMapper = mapper.GetTypeMapper(type);
			var fields = typeMapper.GetAllSerializedFields();

			writer.Write('{');
			
			if(fields.Length > 0)
			{
				if(!optimized)
				{
					SerializeNewLine(writer, level + 1);
				}
			
				int count = 0;
				int fieldsCount = fields.Length;
				for(int i = 0; i < fieldsCount; i++)
				{
					var field = fields[i];
					// The value is read first because ShouldSerialize receives it together with
					// the owning object.
					var value = field.GetValue(obj);
					
					if(field.ShouldSerialize(obj, value))
					{
						if(count > 0)
						{
							writer.Write(',');
							
							if(!optimized)
							{
								SerializeNewLine(writer, level + 1);
							}
						}
						
						var valueType = value != null ? value.GetType() : null;
						
						SerializeText(writer, field.Name);
						
						writer.Write(':');
						
						if(!optimized)
						{
							writer.Write(' ');
						}

						SerializeItem(writer, mapper, value, valueType, optimized, level + 1);

						count++;
					}
				}
				if(!optimized)
				{
					SerializeNewLine(writer, level);
				}
			}

			writer.Write('}');
		}

		/// <summary>
		/// Pretty-print helper: a newline followed by level tabs, so level 2 writes \n\t\t.
		/// </summary>
		private static void SerializeNewLine(TextWriter writer, int level)
		{
			writer.Write('\n');
			for(int i = 0; i < level; i++)
			{
				writer.Write('\t');
			}
		}

		//--------------------------------------------------------------------------
		// Deserialize

		public static object Deserialize(TextReader reader, bool optimized = false)
		{
			// Untyped parse with the default mapper. It returns a JsonArray, JsonObject, string,
			// bool, number, DateTime or null, depending on the first value in the input; only that
			// first value is read, and anything after it is left unread.
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Deserialize(reader, mapper, optimized);
		}

		public static object Deserialize(TextReader reader, IObjectMapper mapper, bool optimized = false)
		{
			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}
			var context = new Context(optimized, mapper);
			return DeserializeItem(context, reader);
		}

		public static object Deserialize(TextReader reader, Type type, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Deserialize(reader, type, mapper, optimized);
		}

		/// <summary>
		/// type must not be null. A JSON null gives null for reference, array, list, dictionary and
		/// Nullable&lt;T&gt; targets, and value-type results come back boxed.
		/// </summary>
		public static object Deserialize(TextReader reader, Type type, IObjectMapper mapper, bool optimized = false)
		{
			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			
			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}
			var context = new Context(optimized, mapper);
			return DeserializeItem(context, reader, type);
		}

		public static T Deserialize<T>(TextReader reader, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Deserialize<T>(reader, mapper, optimized);
		}

		public static T Deserialize<T>(TextReader reader, IObjectMapper mapper, bool optimized = false)
		{
			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}

			var context = new Context(optimized, mapper);
			var result = DeserializeItem(context, reader, typeof(T));
			// A null result, or any result that is not a T, becomes default(T) rather than causing
			// an exception.
			if(result != null && result is T)
			{
				return (T)result;
			}
			else
			{
				return default(T);
			}
		}

		// Deserialize > String
		
		public static object Deserialize(string json, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Deserialize(json, mapper, optimized);
		}
		
		public static object Deserialize(string json, IObjectMapper mapper, bool optimized = false)
		{
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}
			
			// The StringReader is disposed when parsing ends, whether it succeeds or throws.
			using(var reader = new StringReader(json))
			{
				if(mapper == null)
				{
					mapper = ObjectMappers.AllFieldMapper;
				}
				
				var context = new Context(optimized, mapper);
				return DeserializeItem(context, reader);
			}
		}
		
		public static object Deserialize(string json, Type type, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Deserialize(json, type, mapper, optimized);
		}
		
		public static object Deserialize(string json, Type type, IObjectMapper mapper, bool optimized = false)
		{
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}

			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			using(var reader = new StringReader(json))
			{
				if(mapper == null)
				{
					mapper = ObjectMappers.AllFieldMapper;
				}
				
				var context = new Context(optimized, mapper);
				return DeserializeItem(context, reader, type);
			}
		}

		public static T Deserialize<T>(string json, bool optimized = false)
		{
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}
			
			using(var reader = new StringReader(json))
			{
				var mapper = ObjectMappers.AllFieldMapper;
				return Deserialize<T>(reader, mapper, optimized);
			}
		}
		
		public static T Deserialize<T>(string json, IObjectMapper mapper, bool optimized = false)
		{
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}
			
			using(var reader = new StringReader(json))
			{
				return Deserialize<T>(reader, mapper, optimized);
			}
		}

		// Deserialize > Stream

		public static object Deserialize(Stream stream, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Deserialize(stream, mapper, optimized);
		}

		public static object Deserialize(Stream stream, IObjectMapper mapper, bool optimized = false)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}
			
			// The StreamReader is not disposed, so the caller's stream stays open; the reader may
			// still have buffered input beyond the JSON value.
			var reader = new StreamReader(stream);
			var context = new Context(optimized, mapper);
			return DeserializeItem(context, reader);
		}

		public static object Deserialize(Stream stream, Type type, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Deserialize(stream, type, mapper, optimized);
		}

		public static object Deserialize(Stream stream, Type type, IObjectMapper mapper, bool optimized = false)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}
			
			var reader = new StreamReader(stream);
			var context = new Context(optimized, mapper);
			return DeserializeItem(context, reader, type);
		}

		public static T Deserialize<T>(Stream stream, bool optimized = false)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			var reader = new StreamReader(stream);
			var mapper = ObjectMappers.AllFieldMapper;
			return Deserialize<T>(reader, mapper, optimized);
		}

		public static T Deserialize<T>(Stream stream, IObjectMapper mapper, bool optimized = false)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			return Deserialize<T>(new StreamReader(stream), mapper, optimized);
		}
		
		// Deserialize Over Existing Instance

		public static void Deserialize(TextReader reader, object obj, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			Deserialize(reader, obj, mapper, optimized);
		}

		/// <summary>
		/// obj must not be null. Lists and dictionaries are refilled and other objects are merged,
		/// as in the object-taking DeserializeItem. Nothing is returned because the instance itself
		/// is updated, and for a boxed struct only that box changes.
		/// </summary>
		public static void Deserialize(TextReader reader, object obj, IObjectMapper mapper, bool optimized = false)
		{
			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			
			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}
			
			var context = new Context(optimized, mapper);
			DeserializeItem(context, reader, obj);
		}

		// Deserialize Over Existing Instance > String

		public static void Deserialize(string json, object obj, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			Deserialize(json, obj, mapper, optimized);
		}

		public static void Deserialize(string json, object obj, IObjectMapper mapper, bool optimized = false)
		{
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}

			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			
			using(var reader = new StringReader(json))
			{
				if(mapper == null)
				{
					mapper = ObjectMappers.AllFieldMapper;
				}
				
				var context = new Context(optimized, mapper);
				DeserializeItem(context, reader, obj);
			}
		}

		// Deserialize Over Existing Instance > Stream
		
		public static void Deserialize(Stream stream, object obj, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			Deserialize(stream, obj, mapper, optimized);
		}

		public static void Deserialize(Stream stream, object obj, IObjectMapper mapper, bool optimized = false)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}
			
			var reader = new StreamReader(stream);
			var context = new Context(optimized, mapper);
			DeserializeItem(context, reader, obj);
		}

		// TryDeserialize
		
		public static bool TryDeserialize(TextReader reader, bool optimized, out object obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize(reader, mapper, optimized, out obj);
		}
		
		/// <summary>
		/// The argument checks sit outside the try, so a null reader still throws
		/// ArgumentNullException. Any exception raised while parsing, including one from a
		/// constructor or callback, is caught; obj is then set to null and false is returned.
		/// </summary>
		public static bool TryDeserialize(TextReader reader, IObjectMapper mapper, bool optimized, out object obj)
		{
			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			
			try
			{
				obj = Deserialize(reader, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = null;
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}

		public static bool TryDeserialize(TextReader reader, Type type, bool optimized, out object obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize(reader, type, mapper, optimized, out obj);
		}
		
		public static bool TryDeserialize(TextReader reader, Type type, IObjectMapper mapper, bool optimized, out object obj)
		{
			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			
			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			try
			{
				obj = Deserialize(reader, type, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = null;
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}

		public static bool TryDeserialize<T>(TextReader reader, bool optimized, out T obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize<T>(reader, mapper, optimized, out obj);
		}
		
		/// <summary>
		/// Same pattern, with obj set to default(T) on failure. default(T) is also what a JSON null
		/// yields on success, so only the return value tells the two cases apart.
		/// </summary>
		public static bool TryDeserialize<T>(TextReader reader, IObjectMapper mapper, bool optimized, out T obj)
		{
			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			
			try
			{
				obj = Deserialize<T>(reader, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = default(T);
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}
		
		// String
		
		public static bool TryDeserialize(string json, bool optimized, out object obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize(json, mapper, optimized, out obj);
		}
		
		public static bool TryDeserialize(string json, IObjectMapper mapper, bool optimized, out object obj)
		{
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}
			
			try
			{
				obj = Deserialize(json, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = null;
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}

		public static bool TryDeserialize(string json, Type type, bool optimized, out object obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize(json, type, mapper, optimized, out obj);
		}
		
		public static bool TryDeserialize(string json, Type type, IObjectMapper mapper, bool optimized, out object obj)
		{	
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}
			
			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			try
			{
				obj = Deserialize(json, type, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = null;
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}

		public static bool TryDeserialize<T>(string json, bool optimized, out T obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize<T>(json, mapper, optimized, out obj);
		}
		
		public static bool TryDeserialize<T>(string json, IObjectMapper mapper, bool optimized, out T obj)
		{
			if(json == null)
			{
				throw new ArgumentNullException("json");
			}
			
			try
			{
				obj = Deserialize<T>(json, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = default(T);
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}

		// Stream
		
		public static bool TryDeserialize(Stream stream, bool optimized, out object obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize(stream, mapper, optimized, out obj);
		}
		
		public static bool TryDeserialize(Stream stream, IObjectMapper mapper, bool optimized, out object obj)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			try
			{
				obj = Deserialize(stream, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = null;
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}

		public static bool TryDeserialize(Stream stream, Type type, bool optimized, out object obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize(stream, type, mapper, optimized, out obj);
		}
		
		public static bool TryDeserialize(Stream stream, Type type, IObjectMapper mapper, bool optimized, out object obj)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			try
			{
				obj = Deserialize(stream, type, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = null;
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}

		public static bool TryDeserialize<T>(Stream stream, bool optimized, out T obj)
		{
			var mapper = ObjectMappers.AllFieldMapper;
			return TryDeserialize<T>(stream, mapper, optimized, out obj);
		}
		
		public static bool TryDeserialize<T>(Stream stream, IObjectMapper mapper, bool optimized, out T obj)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			try
			{
				obj = Deserialize<T>(stream, mapper, optimized);
				return true;
			}
			catch(Exception e)
			{
				obj = default(T);
				if(enableLogging) Logging.LogException(e);
				return false;
			}
		}
		
		//--------------------------------------------------------------------------
		// Serializing to Writers

		public static void Serialize(object obj, TextWriter writer, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			Serialize(obj, writer, mapper, optimized);
		}

		/// <summary>
		/// Writes obj and then calls Flush; the writer itself is left open, and a null obj writes
		/// null.
		/// </summary>
		public static void Serialize(object obj, TextWriter writer, IObjectMapper mapper, bool optimized = false)
		{
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}

			var type = obj != null ? obj.GetType() : null;
			SerializeItem(writer, mapper, obj, type, optimized, 0);
			writer.Flush();
		}

		// Serializing to Streams

		public static void Serialize(object obj, Stream stream, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			Serialize(obj, stream, mapper, optimized);
		}

		public static void Serialize(object obj, Stream stream, IObjectMapper mapper, bool optimized = false)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}

			// The StreamWriter uses its default UTF-8 encoding and is flushed but not disposed, so
			// the stream stays open and positioned after the JSON.
			var writer = new StreamWriter(stream);
			var type = obj != null ? obj.GetType() : null;
			SerializeItem(writer, mapper, obj, type, optimized, 0);
			writer.Flush();
		}

		// Serializing to String

		public static string Serialize(object obj, bool optimized = false)
		{
			IObjectMapper mapper = ObjectMappers.AllFieldMapper;
			return Serialize(obj, mapper, optimized);
		}

		public static string Serialize(object obj, IObjectMapper mapper, bool optimized = false)
		{
			if(mapper == null)
			{
				mapper = ObjectMappers.AllFieldMapper;
			}
			
			var sb = new StringBuilder(1024 * 4); // 4 kbytes

			var type = obj != null ? obj.GetType() : null;
			// Disposing the StringWriter leaves sb intact, so its text can still be read after the
			// using block.
			using(var writer = new StringWriter(sb))
			{
				SerializeItem(writer, mapper, obj, type, optimized, 0);
			}
			
			return sb.ToString();
		}

		// Deserializing without options

		public static bool TryDeserialize<T>(TextReader reader, out T obj)
		{
			// Shorthand with optimized off, so whitespace between tokens is accepted.
			return TryDeserialize<T>(reader, false, out obj);
		}

		/// <summary>
		/// Deserializes the JSON into the value, which is left as it was if the JSON can't be read.
		/// </summary>
		public static bool TryDeserialize<T>(string json, ref T obj)
		{
			// The result goes to a local first, so obj is assigned only when parsing succeeds.
			T result;
			if(!TryDeserialize<T>(json, false, out result))
			{
				return false;
			}

			obj = result;
			return true;
		}

		public static bool TryDeserialize<T>(string json, out T obj, bool optimized = false)
		{
			// Same as TryDeserialize<T>(json, optimized, out obj), with the parameters reordered
			// so that optimized can default to false.
			return TryDeserialize<T>(json, optimized, out obj);
		}
	}
}
