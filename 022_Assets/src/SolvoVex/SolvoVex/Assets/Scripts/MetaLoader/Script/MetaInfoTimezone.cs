/*
 * Loads the timezone table into a static dictionary that maps the string timezone_mid to a
 * MetaInfoTimezone holding its desc text, and looks entries up by that id. Construction creates
 * the dictionary and must come before Load and GetInfo.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    public class meta_info_timezone_tmp
	{
		public meta_info_timezone_tmp() 
		{
         timezone_mid = string.Empty;
         desc = string.Empty;
 
		}
        public string timezone_mid { get; set; }
        public string desc { get; set; }
    }

    public class MetaTableTimezone
    {
        public static Dictionary<string, MetaInfoTimezone> metaTableTimezone;
        public MetaTableTimezone()
        {
            metaTableTimezone = new Dictionary<string, MetaInfoTimezone>();
        }

        public bool Load(SQLiteConnection dbConn)
        {
            var stmt = dbConn.CreateCommand("SELECT * FROM timezone");
            var querys = stmt.ExecuteQuery<meta_info_timezone_tmp>();

            foreach (var query in querys)
            {
                MetaInfoTimezone info = new MetaInfoTimezone();
                info.TimezoneMid = query.timezone_mid;
                info.Desc = query.desc;

                // Keys match case-sensitively, so "UTC" and "utc" would be separate entries; an
                // exact repeat throws.
                metaTableTimezone.Add(info.TimezoneMid, info);
            }
            return true;
        }

        /// <summary>
        /// A null id makes ContainsKey throw ArgumentNullException; any other unknown id returns
        /// null.
        /// </summary>
        public static MetaInfoTimezone GetInfo(string timezone_mid)
        {
            if (metaTableTimezone.ContainsKey(timezone_mid))
            {
                return metaTableTimezone[timezone_mid];
			}
			return null;
        }

        public static Dictionary<string, MetaInfoTimezone> DeprecatedGetDic()
        {
            return metaTableTimezone;
        }
    }
}
