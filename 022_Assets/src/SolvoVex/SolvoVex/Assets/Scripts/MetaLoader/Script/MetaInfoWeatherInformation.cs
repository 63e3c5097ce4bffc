/*
 * Loads the WeatherInformation table from SQLite into a static dictionary keyed by
 * weather_information_mid, and answers lookups by that key. Rows are read into the snake_case row
 * type, whose property names match the columns, then copied into MetaInfoWeatherInformation
 * objects. The constructor replaces the shared dictionary, so Load must follow construction, and
 * GetInfo needs a table constructed first because the dictionary starts null.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    public class meta_info_WeatherInformation_tmp
	{
		public meta_info_WeatherInformation_tmp() 
		{
         weather_information_mid = 0;
         changed_weather = 0;
         weather_name = string.Empty;
         weather_text = string.Empty;
         narration_file = string.Empty;
         sprite_list_id = string.Empty;
 
		}
        public long weather_information_mid { get; set; }
        public int changed_weather { get; set; }
        public string weather_name { get; set; }
        public string weather_text { get; set; }
        public string narration_file { get; set; }
        public string sprite_list_id { get; set; }
    }

    public class MetaTableWeatherInformation
    {
        public static Dictionary<long, MetaInfoWeatherInformation> metaTableWeatherInformation;
        public MetaTableWeatherInformation()
        {
            metaTableWeatherInformation = new Dictionary<long, MetaInfoWeatherInformation>();
        }

        public bool Load(SQLiteConnection dbConn)
        {
            var stmt = dbConn.CreateCommand("SELECT * FROM WeatherInformation");
            var querys = stmt.ExecuteQuery<meta_info_WeatherInformation_tmp>();

            foreach (var query in querys)
            {
                MetaInfoWeatherInformation info = new MetaInfoWeatherInformation();
                info.WeatherInformationMid = query.weather_information_mid;
                info.ChangedWeather = query.changed_weather;
                info.WeatherName = query.weather_name;
                info.WeatherText = query.weather_text;
                info.NarrationFile = query.narration_file;
                info.SpriteListId = query.sprite_list_id;

                // Add throws on a repeated id, which stops the load partway and keeps the rows
                // added before it.
                metaTableWeatherInformation.Add(info.WeatherInformationMid, info);
            }
            // Returns true whenever no exception is raised, including for an empty table.
            return true;
        }

        public static MetaInfoWeatherInformation GetInfo(long weather_information_mid)
        {
            // An unknown id returns null rather than throwing.
            if (metaTableWeatherInformation.ContainsKey(weather_information_mid))
            {
                return metaTableWeatherInformation[weather_information_mid];
			}
			return null;
        }
    }
}
