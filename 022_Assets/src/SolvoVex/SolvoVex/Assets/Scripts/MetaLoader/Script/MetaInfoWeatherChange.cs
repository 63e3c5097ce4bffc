/*
 * Loads the WeatherChange table into a static dictionary keyed by weather_change_mid. Each entry
 * names a current weather, a temperature condition and a wind condition (each with an operator and
 * a value), and the weather to change to. Load copies rows from the query class into
 * MetaInfoWeatherChange objects, GetInfo returns one by id or null, and DeprecatedGetDic exposes
 * the whole dictionary. The constructor must run first, and each new instance discards what was
 * loaded before.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    public class meta_info_WeatherChange_tmp
	{
		public meta_info_WeatherChange_tmp() 
		{
         weather_change_mid = 0;
         current_weather = 0;
         temperature_condition_operator = 0;
         temperature_condition_value = 0;
         wind_condition_operator = 0;
         wind_condition_value = 0;
         change_weather = 0;
 
		}
        public long weather_change_mid { get; set; }
        public int current_weather { get; set; }
        public int temperature_condition_operator { get; set; }
        public int temperature_condition_value { get; set; }
        public int wind_condition_operator { get; set; }
        public int wind_condition_value { get; set; }
        public int change_weather { get; set; }
    }

    public class MetaTableWeatherChange
    {
        public static Dictionary<long, MetaInfoWeatherChange> metaTableWeatherChange;
        public MetaTableWeatherChange()
        {
            metaTableWeatherChange = new Dictionary<long, MetaInfoWeatherChange>();
        }

        public bool Load(SQLiteConnection dbConn)
        {
            // SELECT * relies on sqlite-net matching result columns to the row class's property
            // names; a renamed column leaves that property at its constructor default of 0.
            var stmt = dbConn.CreateCommand("SELECT * FROM WeatherChange");
            var querys = stmt.ExecuteQuery<meta_info_WeatherChange_tmp>();

            foreach (var query in querys)
            {
                MetaInfoWeatherChange info = new MetaInfoWeatherChange();
                info.WeatherChangeMid = query.weather_change_mid;
                info.CurrentWeather = query.current_weather;
                info.TemperatureConditionOperator = query.temperature_condition_operator;
                info.TemperatureConditionValue = query.temperature_condition_value;
                info.WindConditionOperator = query.wind_condition_operator;
                info.WindConditionValue = query.wind_condition_value;
                info.ChangeWeather = query.change_weather;

                // Throws on a repeated weather_change_mid; rows added before it remain loaded.
                metaTableWeatherChange.Add(info.WeatherChangeMid, info);
            }
            return true;
        }

        /// <summary>
        /// Checks with ContainsKey and then reads with the indexer, which is two lookups, and gives
        /// null for a missing id.
        /// </summary>
        public static MetaInfoWeatherChange GetInfo(long weather_change_mid)
        {
            if (metaTableWeatherChange.ContainsKey(weather_change_mid))
            {
                return metaTableWeatherChange[weather_change_mid];
			}
			return null;
        }

        /// <summary>
        /// Callers receive the live dictionary, so changing it changes later GetInfo results.
        /// </summary>
        public static Dictionary<long, MetaInfoWeatherChange> DeprecatedGetDic()
        {
            return metaTableWeatherChange;
        }
    }
}
