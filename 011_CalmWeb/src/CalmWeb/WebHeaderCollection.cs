using System;
using System.Collections;
using System.Collections.Generic;
using CalmWeb.Protocols.HTTP;

namespace CalmWeb
{
	/// <summary>
	/// The headers of a web request or response, by name, ignoring case.
	/// </summary>
	public sealed class WebHeaderCollection : IEnumerable<KeyValuePair<String, String>>
	{
		private readonly Dictionary<String, String> headers = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Sets a header; a null value removes it.
		/// </summary>
		public void Set(String name, String value)
		{
			if (value == null)
			{
				headers.Remove(name);
			}
			else
			{
				headers[name] = value;
			}
		}

		/// <summary>
		/// Sets a header by its enum name, '_' standing for '-' (User_Agent is "User-Agent").
		/// </summary>
		public void Set(HttpRequestHeader header, String value)
		{
			Set(header.ToString().Replace('_', '-'), value);
		}

		/// <summary>
		/// Gets a header's value, or null if it is not set.
		/// </summary>
		public String Get(String name)
		{
			String value;
			return headers.TryGetValue(name, out value) ? value : null;
		}

		public IEnumerator<KeyValuePair<String, String>> GetEnumerator()
		{
			return headers.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
