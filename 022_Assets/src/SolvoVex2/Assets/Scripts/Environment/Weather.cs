/*
 * Represents a weather kind as an integer id paired with a display name. Named static properties
 * build fresh values each time they are read. A static list of the nine concrete kinds backs
 * lookup by id or by name. Value and equality use only the id, while ToString returns the name.
 */
using CurlysWeather.Element;
using System;
using System.Collections.Generic;


namespace CurlysWeather.Element
{
	public struct Weather : IEquatable<Weather>
	{
		public static Weather Sun { get { return new Weather(301, "Sun"); } }
		public static Weather Cloud1 { get { return new Weather(302, "Cloud1"); } }
		public static Weather Cloud2 { get { return new Weather(303, "Cloud2"); } }
		public static Weather Raindrop { get { return new Weather(304, "Raindrop"); } }
		public static Weather Lightning { get { return new Weather(305, "Lightning"); } }
        public static Weather Snowflake { get { return new Weather(306, "Snowflake"); } }
        public static Weather Blizzard { get { return new Weather(307, "Blizzard"); } }
        public static Weather Tornado { get { return new Weather(308, "Tornado"); } }
        public static Weather Typhoon { get { return new Weather(309, "Typhoon"); } }
        public static Weather None { get { return new Weather(-1, "None"); } }
		public static Weather All { get { return new Weather(399, "All"); } }

		public int Value { get { return id; } }
		private int id;
		private string name;

		/// <summary>
		/// None (-1) and All (399) are not in this list, so Find never returns them.
		/// </summary>
		private static List<Weather> list = new List<Weather>()
		{
			Sun, Cloud1, Cloud2, Raindrop, Lightning, Snowflake, Blizzard, Tornado, Typhoon
		};

		public Weather(int value, string name)
		{
			this.id = value;
			this.name = name;
		}

		public void Set(int index)
		{
			// Overwrites both fields from the entry WeatherCondition.GetByIndex returns, taking
			// the name from that entry's value member.
			this.id = WeatherCondition.GetByIndex(index).id;
			this.name = WeatherCondition.GetByIndex(index).value;
		}

		public static Weather Find(int value)
		{
			// List.Find yields default(Weather) when nothing matches, which has id 0 and a null
			// name rather than None.
			return list.Find(x => (x.Value == value));
		}

		public static Weather Find(string name)
		{
			return list.Find(x => (x.name == name));
		}

		public override string ToString()
		{
			return name;
		}

		public bool Equals(Weather other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Two values with the same id but different names compare equal.
			return this.Value == other.Value;
		}
	}
}
