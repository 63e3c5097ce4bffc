using System.Collections.Generic;

namespace Utils
{
	/// <summary>
	/// A JSON object read without a known type, or built to be written.
	/// </summary>
	public class JsonObject : Dictionary<string, object>
	{
		/// <summary>
		/// Gets the value of the key as the given type, converting nested JSON to it.
		/// </summary>
		/// <returns>
		/// False if the key is missing, null, or can't be read as the type.
		/// </returns>
		public bool TryGet<T>(string key, out T value)
		{
			object item;
			if(TryGetValue(key, out item) && item != null)
			{
				if(item is T)
				{
					value = (T)item;
					return true;
				}

				object converted;
				if(Json.TryDeserialize(Json.Serialize(item, true), typeof(T), true, out converted) && converted is T)
				{
					value = (T)converted;
					return true;
				}
			}

			value = default(T);
			return false;
		}
	}
}
