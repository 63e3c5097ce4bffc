using System.Collections.Generic;

namespace Utils
{
	/// <summary>
	/// A JSON array read without a known type.
	/// </summary>
	public class JsonArray : List<object>
	{
		public JsonArray(List<object> items)
			: base(items)
		{
		}
	}
}
