/*
 * Loads the TemperatureWindChangePerWeather table into a static dictionary keyed by a 64-bit id.
 * Each entry holds a changed weather value plus separate temperature and wind condition operators,
 * condition values and change values, all as plain integers. Load copies each row field by field
 * from the query-shaped class into MetaInfoTemperatureWindChangePerWeather and stores the integers
 * as read, with no interpretation here. GetInfo and DeprecatedGetDic read the same static
 * dictionary, which only the constructor creates.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    public class meta_info_TemperatureWindChangePerWeather_tmp
	{
		public meta_info_TemperatureWindChangePerWeather_tmp() 
		{
         temperature_wind_change_per_weather_mid = 0;
         changed_weather = 0;
         temperature_condition_operator = 0;
         temperature_condition_value = 0;
         change_temperature_value = 0;
         wind_condition_operator = 0;
         wind_condition_value = 0;
         change_wind_value = 0;
 
		}
        /// <summary>
        /// The id is a long, so the dictionary and GetInfo both use long keys; an int passed to
        /// GetInfo widens implicitly.
        /// </summary>
        public long temperature_wind_change_per_weather_mid { get; set; }
        public int changed_weather { get; set; }
        public int temperature_condition_operator { get; set; }
        public int temperature_condition_value { get; set; }
        public int change_temperature_value { get; set; }
        public int wind_condition_operator { get; set; }
        public int wind_condition_value { get; set; }
        public int change_wind_value { get; set; }
    }

    public class MetaTableTemperatureWindChangePerWeather
    {
        public static Dictionary<long, MetaInfoTemperatureWindChangePerWeather> metaTableTemperatureWindChangePerWeather;
        public MetaTableTemperatureWindChangePerWeather()
        {
            metaTableTemperatureWindChangePerWeather = new Dictionary<long, MetaInfoTemperatureWindChangePerWeather>();
        }

        /// <summary>
        /// Adds to whatever the dictionary already holds, so a fresh instance is needed before
        /// reloading.
        /// </summary>
        public bool Load(SQLiteConnection dbConn)
        {
            var stmt = dbConn.CreateCommand("SELECT * FROM TemperatureWindChangePerWeather");
            var querys = stmt.ExecuteQuery<meta_info_TemperatureWindChangePerWeather_tmp>();

            foreach (var query in querys)
            {
                MetaInfoTemperatureWindChangePerWeather info = new MetaInfoTemperatureWindChangePerWeather();
                info.TemperatureWindChangePerWeatherMid = query.temperature_wind_change_per_weather_mid;
                info.ChangedWeather = query.changed_weather;
                info.TemperatureConditionOperator = query.temperature_condition_operator;
                info.TemperatureConditionValue = query.temperature_condition_value;
                info.ChangeTemperatureValue = query.change_temperature_value;
                info.WindConditionOperator = query.wind_condition_operator;
                info.WindConditionValue = query.wind_condition_value;
                info.ChangeWindValue = query.change_wind_value;

                // A repeated id throws from Add, leaving earlier rows in place and the rest
                // unread.
                metaTableTemperatureWindChangePerWeather.Add(info.TemperatureWindChangePerWeatherMid, info);
            }
            return true;
        }

        /// <summary>
        /// Null means no row with this id was loaded.
        /// </summary>
        public static MetaInfoTemperatureWindChangePerWeather GetInfo(long temperature_wind_change_per_weather_mid)
        {
            if (metaTableTemperatureWindChangePerWeather.ContainsKey(temperature_wind_change_per_weather_mid))
            {
                return metaTableTemperatureWindChangePerWeather[temperature_wind_change_per_weather_mid];
			}
			return null;
        }

        /// <summary>
        /// Returns the shared dictionary by reference, not a copy.
        /// </summary>
        public static Dictionary<long, MetaInfoTemperatureWindChangePerWeather> DeprecatedGetDic()
        {
            return metaTableTemperatureWindChangePerWeather;
        }
    }
}
