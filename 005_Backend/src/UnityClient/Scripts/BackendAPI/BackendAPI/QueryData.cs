/*
 * Stores query parameters as strings keyed by name, converting numbers with the invariant culture,
 * bools to "1"/"0", enums to their underlying integer and DateTime through TimeHelper. Parse
 * builds an instance from a "key=value&..." string, and ToString and ToJson render the stored
 * pairs as a query string or JSON. Every Add goes straight to Dictionary.Add, so a repeated key
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Utils;

namespace BackendAPI
{
	public sealed class QueryData
	{
		public QueryData()
		{
			this.dict = new Dictionary<string, string>();
		}

		public QueryData(int capacity)
		{
			this.dict = new Dictionary<string, string>(capacity);
		}

		public void Clear()
		{
			this.dict.Clear();
		}

		public void Add(string key, string value)
		{
			this.dict.Add(key, value);
		}

		public void Add(string key, int value)
		{
			this.dict.Add(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void Add(string key, uint value)
		{
			this.dict.Add(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void Add(string key, long value)
		{
			this.dict.Add(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void Add(string key, ulong value)
		{
			this.dict.Add(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void Add(string key, bool value)
		{
			this.dict.Add(key, value ? "1" : "0");
		}

		public void Add(string key, Enum value)
		{
			Type underlyingType = Enum.GetUnderlyingType(value.GetType());
			// Enums backed by ulong become ulong and all others become long, so every underlying
			// type fits; the boxed result then goes through Add(string, object).
			object value2 = Convert.ChangeType(value, (underlyingType == typeof(ulong)) ? typeof(ulong) : typeof(long), CultureInfo.InvariantCulture);
			this.Add(key, value2);
		}

		public void Add(string key, DateTime value)
		{
			// The value from DateToUnix is scaled by 1000, so 1700 is stored as "1700000".
			ulong value2 = TimeHelper.DateToUnix(value) * 1000UL;
			this.Add(key, value2);
		}

		/// <summary>
		/// Null is skipped without adding anything. Types other than the ones checked here,
		/// including boxed bools and enums, throw NotSupportedException.
		/// </summary>
		public void Add(string key, object value)
		{
			if (value == null)
			{
				return;
			}
			if (value is long)
			{
				this.Add(key, (long)value);
			}
			else if (value is ulong)
			{
				this.Add(key, (ulong)value);
			}
			else if (value is uint)
			{
				this.Add(key, (uint)value);
			}
			else if (value is int)
			{
				this.Add(key, (int)value);
			}
			else if (value is string)
			{
				this.Add(key, value as string);
			}
			else
			{
				if (!(value is DateTime))
				{
					throw new NotSupportedException("The value type is not supported for query strings: " + value.GetType().FullName);
				}
				this.Add(key, (DateTime)value);
			}
		}

		public bool Remove(string key)
		{
			return this.dict.Remove(key);
		}

		/// <summary>
		/// The string is scanned once: '=' takes the text since the last boundary as the key, and
		/// '&amp;' stores the pending pair. Values are unescaped but keys are not. A segment with
		/// no '=' is dropped, and for a duplicate key the first value stays because the exception
		/// from Add is swallowed. For "a=b=c", the key becomes "b" and the value "c".
		/// </summary>
		public static QueryData Parse(string queryString)
		{
			QueryData queryData = new QueryData();
			string text = null;
			int num = 0;
			for (int i = 0; i < queryString.Length; i++)
			{
				char c = queryString[i];
				if (c == '=')
				{
					text = queryString.Substring(num, i - num);
					num = i + 1;
				}
				else if (c == '&')
				{
					if (!string.IsNullOrEmpty(text))
					{
						string text2 = queryString.Substring(num, i - num);
						text2 = Uri.UnescapeDataString(text2);
						try
						{
							queryData.Add(text, text2);
						}
						catch
						{
						}
					}
					text = null;
					num = i + 1;
				}
			}
			if (!string.IsNullOrEmpty(text))
			{
				string text3 = queryString.Substring(num);
				text3 = Uri.UnescapeDataString(text3);
				try
				{
					queryData.Add(text, text3);
				}
				catch
				{
				}
			}
			return queryData;
		}

		public string ToJson()
		{
			return Json.Serialize(this.dict, true);
		}

		public override string ToString()
		{
			// The capacity allows 152 characters per pair plus the leading '?'.
			StringBuilder stringBuilder = new StringBuilder(1 + this.dict.Count * 152);
			stringBuilder.Append('?');
			// The flag puts '&' before every pair except the first. An empty instance yields just
			// "?".
			bool flag = true;
			foreach (KeyValuePair<string, string> keyValuePair in this.dict)
			{
				if (!flag)
				{
					stringBuilder.Append('&');
				}
				flag = false;
				stringBuilder.Append(keyValuePair.Key);
				stringBuilder.Append('=');
				stringBuilder.Append(Uri.EscapeDataString(keyValuePair.Value));
			}
			return stringBuilder.ToString();
		}

		private Dictionary<string, string> dict;
	}
}
