/*
 * Reads the weather table into a static dictionary keyed by weather_mid. Each row pairs a current
 * type, operator and value with a change type, operator and value and a result type and value, all
 * kept as raw integers. Load maps query rows into MetaInfoWeather objects, and the static GetInfo
 * and DeprecatedGetDic serve them afterwards. The dictionary exists only once a MetaTableWeather
 * is constructed.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    /// <summary>
    /// Every field defaults to 0, so a field whose column is absent from the result reads as 0
    /// rather than failing.
    /// </summary>
    public class meta_info_weather_tmp
	{
		public meta_info_weather_tmp() 
		{
         weather_mid = 0;
         current_type = 0;
         current_operator = 0;
         current_value = 0;
         change_type = 0;
         change_operator = 0;
         change_value = 0;
         result_type = 0;
         result_value = 0;
 
		}
        public long weather_mid { get; set; }
        public int current_type { get; set; }
        public int current_operator { get; set; }
        public int current_value { get; set; }
        public int change_type { get; set; }
        public int change_operator { get; set; }
        public int change_value { get; set; }
        public int result_type { get; set; }
        public int result_value { get; set; }
    }

    public class MetaTableWeather
    {
        public static Dictionary<long, MetaInfoWeather> metaTableWeather;
        public MetaTableWeather()
        {
            metaTableWeather = new Dictionary<long, MetaInfoWeather>();
        }

        public bool Load(SQLiteConnection dbConn)
        {
            var stmt = dbConn.CreateCommand("SELECT * FROM weather");
            var querys = stmt.ExecuteQuery<meta_info_weather_tmp>();

            foreach (var query in querys)
            {
                MetaInfoWeather info = new MetaInfoWeather();
                info.WeatherMid = query.weather_mid;
                info.CurrentType = query.current_type;
                info.CurrentOperator = query.current_operator;
                info.CurrentValue = query.current_value;
                info.ChangeType = query.change_type;
                info.ChangeOperator = query.change_operator;
                info.ChangeValue = query.change_value;
                info.ResultType = query.result_type;
                info.ResultValue = query.result_value;

                // Add rejects a repeated weather_mid with an exception that stops the rest of
                // Load.
                metaTableWeather.Add(info.WeatherMid, info);
            }
            return true;
        }

        /// <summary>
        /// Returns null when no loaded row has the id.
        /// </summary>
        public static MetaInfoWeather GetInfo(long weather_mid)
        {
            if (metaTableWeather.ContainsKey(weather_mid))
            {
                return metaTableWeather[weather_mid];
			}
			return null;
        }

        public static Dictionary<long, MetaInfoWeather> DeprecatedGetDic()
        {
            return metaTableWeather;
        }
    }
}
