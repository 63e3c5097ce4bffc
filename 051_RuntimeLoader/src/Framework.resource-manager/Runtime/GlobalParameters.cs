using System;
using System.Collections.Generic;
using System.Text;

namespace ResourceManager
{
	/// <summary>
	/// Named text parameters shared by the whole application, each with one or more values.
	///
	/// A value may refer to other parameters as {key}; the expanded value has each such reference replaced by the
	/// expanded value of that parameter. References to parameters that don't exist are left as they are.
	/// Filter rules can name a parameter instead of holding their text.
	/// </summary>
	public static class GlobalParameters
	{
		#region Variables
		private const int MaximumExpansionDepth = 8;
		private static readonly Dictionary<string, string[]> parameters = new Dictionary<string, string[]>();
		#endregion

		#region Properties
		/// <summary>
		/// Gets the number of parameters.
		/// </summary>
		public static int ParameterCount
		{
			get
			{
				return parameters.Count;
			}
		}

		/// <summary>
		/// Gets the keys of the parameters.
		/// </summary>
		public static IEnumerable<string> ParameterKeys
		{
			get
			{
				return new List<string>(parameters.Keys);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Removes all parameters.
		/// </summary>
		public static void Clear()
		{
			parameters.Clear();
		}

		public static bool ContainsKey(string key)
		{
			return parameters.ContainsKey(CheckKey(key));
		}

		/// <summary>
		/// Gets the (first) value of the parameter, or <c>null</c> if it doesn't exist.
		/// </summary>
		public static string Get(string key)
		{
			string[] values;
			return parameters.TryGetValue(CheckKey(key), out values) && values.Length > 0 ? values[0] : null;
		}

		/// <summary>
		/// Gets the values of the parameter, or <c>null</c> if it doesn't exist.
		/// </summary>
		public static string[] GetValues(string key)
		{
			string[] values;
			return parameters.TryGetValue(CheckKey(key), out values) ? (string[])values.Clone() : null;
		}

		/// <summary>
		/// Gets the expanded (first) value of the parameter, or <c>null</c> if it doesn't exist.
		/// </summary>
		public static string GetExpanded(string key)
		{
			string value = Get(key);
			return value != null ? Expand(value, 0) : null;
		}

		/// <summary>
		/// Gets the expanded values of the parameter, or <c>null</c> if it doesn't exist.
		/// </summary>
		public static string[] GetExpandedValues(string key)
		{
			string[] values = GetValues(key);
			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = Expand(values[i], 0);
				}
			}
			return values;
		}

		/// <summary>
		/// Removes the parameter.
		/// </summary>
		/// <returns><c>true</c> if it existed; otherwise, <c>false</c>.</returns>
		public static bool Remove(string key)
		{
			return parameters.Remove(CheckKey(key));
		}

		/// <summary>
		/// Sets the parameter to the one value.
		/// </summary>
		public static void SetValue(string key, string value)
		{
			SetValues(key, new[] { value ?? string.Empty });
		}

		/// <summary>
		/// Sets the parameter to the values.
		/// </summary>
		public static void SetValues(string key, string[] values)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			parameters[CheckKey(key)] = (string[])values.Clone();
		}

		private static string CheckKey(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			return key;
		}

		private static string Expand(string value, int depth)
		{
			if (value == null || depth >= MaximumExpansionDepth || value.IndexOf('{') < 0)
			{
				return value;
			}

			var result = new StringBuilder(value.Length);
			int index = 0;
			while (index < value.Length)
			{
				int open = value.IndexOf('{', index);
				int close = open >= 0 ? value.IndexOf('}', open + 1) : -1;
				if (close < 0)
				{
					result.Append(value, index, value.Length - index);
					break;
				}

				result.Append(value, index, open - index);
				string reference = value.Substring(open + 1, close - open - 1);
				string referenced = Get(reference);
				result.Append(referenced != null ? Expand(referenced, depth + 1) : value.Substring(open, close - open + 1));
				index = close + 1;
			}
			return result.ToString();
		}
		#endregion
	}
}
